namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a text variable.
/// </summary>
public enum SetTextVariableOperationsTypes
{
    Replace,
    Trim,
    ToUpper,
    ToLower
}
