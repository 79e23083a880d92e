using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Calls a method action with values for its inputs; ReturnParameters take its return values.
/// </summary>
public class MethodCallerAction : BaseAction, ISetupDepandantAction
{
    public MethodCallerAction()
    {
        DisplayName = "Method Caller";
    }

    public string MethodId { get; set; }
    public string MethodName { get; set; }
    public bool IsActive { get; set; }
    public bool WaitForCompletion { get; set; }
    public List<ActionVariableDynamicMeta> RequiredParameters { get; set; } = new();
    public List<ActionVariableMeta> ReturnParameters { get; set; } = new();
    /// <summary>
    /// Debugger stop before the inputs are evaluated.
    /// </summary>
    public bool PreSetupBreakpoint { get; set; }
    /// <summary>
    /// Debugger stop after the inputs are evaluated.
    /// </summary>
    public bool PostSetupBreakpoint { get; set; }

    /// <summary>
    /// The method's return values reach the next steps as the caller's outgoing variables.
    /// </summary>
    protected override void DeclareVariables()
    {
        OutgoingVariablesMeta.Clear();
        OutgoingVariablesMeta.AddRange(ReturnParameters ?? new List<ActionVariableMeta>());
    }

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(MethodId))
        {
            AddError(errors, ErrorType.Error, "No method is selected.");
        }
        foreach (var parameter in (RequiredParameters ?? new List<ActionVariableDynamicMeta>()).Where(p => p.IsRequired && IsEmpty(p.Parameter)))
        {
            AddError(errors, ErrorType.Error, $"The required input '{parameter.Name}' has no value.");
        }
    }
}
