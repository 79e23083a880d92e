namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a number variable.
/// </summary>
public enum SetNumberVariableOperationsTypes
{
    Add,
    Subtract,
    Multiply,
    Divide,
    Modulo,
    Power,
    Round,
    Floor,
    Ceiling,
    Abs
}
