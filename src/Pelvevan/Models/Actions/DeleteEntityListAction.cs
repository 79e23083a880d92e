using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Deletes the business-entity records that meet the where constraints.
/// </summary>
public class DeleteEntityListAction : EntityListAction
{
    public DeleteEntityListAction()
    {
        DisplayName = "Delete Entities List";
    }

    protected override Error NoWhereConstraint => new() { ErrorType = ErrorType.Error, Message = "Without a where constraint all records would be deleted." };
}
