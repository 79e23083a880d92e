namespace Pelvevan.Models.Actions;

/// <summary>
/// Refreshes the data of the current page.
/// </summary>
public class RefreshAction : BaseAction, IEndingAction, IUserInteractive
{
    public RefreshAction()
    {
        DisplayName = "RefreshAction";
    }
}
