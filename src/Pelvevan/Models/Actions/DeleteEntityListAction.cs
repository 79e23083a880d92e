using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Deletes the business-entity records that meet the where constraints.
/// </summary>
public class DeleteEntityListAction : BaseAction, IEntityAction, IActionWhereConstraints
{
    public DeleteEntityListAction()
    {
        DisplayName = "Delete Entities List";
    }

    public string TargetName { get; set; }
    public bool SuppressNotification { get; set; }
    public bool SuppressError { get; set; }
    public ConstraintsEditModel WhereConstraints { get; set; } = new();
    public int Skip { get; set; }
    public int Take { get; set; }
    public PelvevanParameter SkipParameter { get; set; }
    public PelvevanParameter TakeParameter { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(TargetName))
        {
            AddError(errors, ErrorType.Error, "No business entity is selected.");
        }

        if (WhereConstraints?.Constraint == null || WhereConstraints.Constraint.Count == 0)
        {
            AddError(errors, ErrorType.Error, "Without a where constraint all records would be deleted.");
        }
    }
}
