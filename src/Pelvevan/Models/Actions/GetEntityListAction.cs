namespace Pelvevan.Models.Actions;

/// <summary>
/// Reads the business-entity records that meet the where constraints, a page (Skip/Take) at a time.
/// </summary>
public class GetEntityListAction : EntityListAction
{
    public GetEntityListAction()
    {
        DisplayName = "Get Entities List";
    }
}
