namespace Pelvevan.Models.Actions;

/// <summary>
/// An action that works on an enclosing loop; LoopTarget is the ActionId of that LoopAction.
/// </summary>
public interface ILoopDependable
{
    string LoopTarget { get; set; }
}
