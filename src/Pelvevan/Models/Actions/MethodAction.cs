/*
 * Defines the starting action of a reusable method, with its publishing, caching and debug
 * settings and its parameter lists. It overrides the base variable hooks so that its inputs flow
 * on to the following steps, and so that both inputs and return values count as its own incoming
 * definitions. It then validates both lists and checks that its chain contains a ReturnAction.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// A reusable method: it takes the required incoming variables, runs its steps and gives back the return variables through a ReturnAction.
/// </summary>
public class MethodAction : BaseAction, IStartingAction, ICancelOnErrorAction
{
    public MethodAction()
    {
        DisplayName = "Method Action";
    }

    public bool Published { get; set; }
    public bool CancelOnError { get; set; }
    public string GroupName { get; set; }
    public bool IsUserInteractive { get; set; }
    public bool EnableCache { get; set; }
    public TimeSpan CacheTime { get; set; }
    public CachingType CachingType { get; set; }
    /// <summary>
    /// The inputs of the method; they reach its steps as Parameter: variables.
    /// </summary>
    public List<ActionVariableMeta> RequiredIncomingVariablesMeta { get; set; } = new();
    public List<ActionVariableMeta> ReturnVariablesMeta { get; set; } = new();
    public ActionDebugConfiguration DebugConfiguration { get; set; } = new();
    /// <summary>
    /// Set by the runner when the method runs inside another action.
    /// </summary>
    [JsonIgnore]
    public bool RunAsSubAction { get; set; }

    /// <summary>
    /// Later steps see the outgoing variables first, followed by the required inputs. A null input
    /// list adds nothing instead of throwing.
    /// </summary>
    protected override IEnumerable<ActionVariableMeta> PassedOnVariables() =>
        OutgoingVariablesMeta.Concat(RequiredIncomingVariablesMeta ?? new List<ActionVariableMeta>());

    /// <summary>
    /// Inputs and return values together form the definitions this action owns. Either list may be
    /// null and is then treated as empty.
    /// </summary>
    protected override IEnumerable<ActionVariableMeta> OwnIncomingDefinitions() =>
        (RequiredIncomingVariablesMeta ?? new List<ActionVariableMeta>()).Concat(ReturnVariablesMeta ?? new List<ActionVariableMeta>());

    protected override void ValidateAction(List<Error> errors)
    {
        // Both lists go through the same checks, so the same message can appear twice when each
        // list has the fault.
        foreach (var list in new[] { RequiredIncomingVariablesMeta, ReturnVariablesMeta })
        {
            if (list == null)
            {
                continue;
            }
            if (list.Any(v => string.IsNullOrWhiteSpace(v.Name)))
            {
                AddError(errors, ErrorType.Error, "A parameter of the method has no name.");
            }
            if (list.Any(v => v.Type == null))
            {
                AddError(errors, ErrorType.Error, "A parameter of the method has no type.");
            }
            // Duplicates are found within one list only. A name used once among the inputs and
            // once among the return values is not reported.
            foreach (var name in list.Where(v => !string.IsNullOrWhiteSpace(v.Name)).GroupBy(v => v.Name).Where(g => g.Count() > 1).Select(g => g.Key))
            {
                AddError(errors, ErrorType.Error, $"The parameter name '{name}' is used more than once.");
            }
        }
        // This is only a warning, and it appears only when at least one return value is declared
        // and IsTypeInChain finds no ReturnAction.
        if (ReturnVariablesMeta != null && ReturnVariablesMeta.Count > 0 && !IsTypeInChain<ReturnAction>())
        {
            AddError(errors, ErrorType.Warning, "The method has return values but no return action.");
        }
    }
}
