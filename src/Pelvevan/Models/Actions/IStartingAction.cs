namespace Pelvevan.Models.Actions;

/// <summary>
/// Marks the first action of a graph (user, event, background, method).
/// </summary>
public interface IStartingAction : IAction
{
    bool Published { get; set; }
    bool CancelOnError { get; }
    string GroupName { get; }
}
