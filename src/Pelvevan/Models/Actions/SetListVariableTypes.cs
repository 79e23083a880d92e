namespace Pelvevan.Models.Actions;

/// <summary>
/// The element kind of a list variable.
/// </summary>
public enum SetListVariableTypes
{
    Strings,
    Objects
}
