namespace Pelvevan.Models.Actions;

/// <summary>
/// Marks an action after which nothing follows (return, navigation, reload, refresh, break, continue).
/// </summary>
public interface IEndingAction
{
}
