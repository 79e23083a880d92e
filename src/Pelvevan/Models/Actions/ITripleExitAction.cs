namespace Pelvevan.Models.Actions;

/// <summary>
/// An action with a third exit besides Action and SecondAction.
/// </summary>
public interface ITripleExitAction : IDoubleExitAction
{
    IAction ThirdAction { get; set; }
    string ThirdActionLabel { get; }
}
