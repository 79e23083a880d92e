namespace Pelvevan.Models.Actions;

/// <summary>
/// Marks an action that needs a user in front of the screen (dialogs, toasts, forms, navigation).
/// </summary>
public interface IUserInteractive
{
}
