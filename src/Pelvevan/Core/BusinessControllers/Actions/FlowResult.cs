using System.Collections.Generic;
using Pelvevan.Models.Actions;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// How a step or a chain of steps ended, and the variables (plain/cascaded and index) it hands on.
/// </summary>
internal class FlowResult
{
    public FlowKind Kind { get; set; }
    public IAction Next { get; set; }
    public string LoopTarget { get; set; }
    public ReturnAction ReturnAction { get; set; }
    public List<ActionVariable> Variables { get; set; } = new();
    public List<ActionVariable> IndexVariables { get; set; } = new();
}
