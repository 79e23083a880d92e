namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a text variable.
/// </summary>
public enum SetTextVariableOperationsTypes
{
    Append,
    Prepend,
    Replace,
    Trim,
    ToUpper,
    ToLower,
    Substring
}
