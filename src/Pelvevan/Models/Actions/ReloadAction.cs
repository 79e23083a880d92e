namespace Pelvevan.Models.Actions;

/// <summary>
/// Reloads the current page.
/// </summary>
public class ReloadAction : BaseAction, IEndingAction, IUserInteractive
{
    public ReloadAction()
    {
        DisplayName = "ReloadAction";
    }
}
