namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a list variable.
/// </summary>
public enum SetListVariableOperator
{
    Insert,
    Update,
    Delete
}
