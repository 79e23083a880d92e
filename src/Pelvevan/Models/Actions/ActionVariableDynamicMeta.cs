using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// A variable definition with the value given for it: a method caller's input or a return
/// action's return value.
/// </summary>
public class ActionVariableDynamicMeta : ActionVariableMeta
{
    public ActionVariableDynamicMeta()
    {
    }

    public ActionVariableDynamicMeta(IAction owner) : base(owner)
    {
    }

    public PelvevanParameter Parameter { get; set; } = new();
}
