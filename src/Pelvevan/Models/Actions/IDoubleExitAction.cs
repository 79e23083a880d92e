namespace Pelvevan.Models.Actions;

/// <summary>
/// An action with two exits: Action (first) and SecondAction, shown with their labels.
/// </summary>
public interface IDoubleExitAction : IAction
{
    IAction SecondAction { get; set; }
    string FirstActionLabel { get; }
    string SecondActionLabel { get; }
}
