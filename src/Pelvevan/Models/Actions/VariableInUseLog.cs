namespace Pelvevan.Models.Actions;

/// <summary>
/// One place a variable is used: the action and the property of it that refers to the variable.
/// </summary>
public class VariableInUseLog
{
    public IAction Action { get; set; }
    public string PropertyName { get; set; }
}
