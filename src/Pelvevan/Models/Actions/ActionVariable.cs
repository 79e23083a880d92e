/*
 * Carries one named variable and its value while an action runs, tagged with the ActionId of the
 * action that declares it.
 */
namespace Pelvevan.Models.Actions;

/// <summary>
/// A variable with its value while an action runs.
/// </summary>
public class ActionVariable
{
    public ActionVariable()
    {
    }

    public ActionVariable(IAction owner, string name, object value, ActionVariableTypes type)
    {
        Name = name;
        Variable = value;
        Type = type;
        // With a null owner, SourceActionId stays null.
        SourceActionId = owner?.ActionId;
    }

    /// <summary>
    /// Each instance gets a fresh GUID.
    /// </summary>
    public string ID { get; set; } = System.Guid.NewGuid().ToString();
    public string Name { get; set; }
    public ActionVariableTypes Type { get; set; }
    public object Variable { get; set; }
    public string SourceActionId { get; set; }
}
