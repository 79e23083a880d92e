/*
 * Keeps a method-caller action's input list in step with the inputs of the method it calls.
 * InputsAreCurrent compares the two lists position by position. ReloadInputs rebuilds the caller's
 * list in the method's order and reuses existing caller inputs by name, so their entered
 * parameters survive. Both treat a null list as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Services;

internal static class MethodCallerContractSynchronizer
{
    public static bool InputsAreCurrent(MethodCallerAction caller, MethodAction method)
    {
        List<ActionVariableDynamicMeta> callerInputs = caller.RequiredParameters ?? [];
        List<ActionVariableMeta> methodInputs = method.RequiredIncomingVariablesMeta ?? [];

        if (callerInputs.Count != methodInputs.Count) return false;

        // Order matters here: the same inputs in another order count as out of date, though
        // ReloadInputs matches them by name.
        for (int i = 0; i < methodInputs.Count; i++)
        {
            ActionVariableDynamicMeta callerInput = callerInputs[i];
            ActionVariableMeta methodInput = methodInputs[i];
            if (!InputDefinitionMatches(callerInput, methodInput)) return false;
        }

        return true;
    }

    public static void ReloadInputs(MethodCallerAction caller, MethodAction method)
    {
        // Unnamed inputs are dropped, and for duplicate names only the first is kept, so two
        // inputs named x yield one entry.
        Dictionary<string, ActionVariableDynamicMeta> existingInputs = (caller.RequiredParameters ?? [])
            .Where(input => !string.IsNullOrEmpty(input.Name))
            .GroupBy(input => input.Name, StringComparer.Ordinal)
            .ToDictionary(group => group.Key!, group => group.First(), StringComparer.Ordinal);

        List<ActionVariableDynamicMeta> reloaded = [];
        foreach (ActionVariableMeta methodInput in method.RequiredIncomingVariablesMeta ?? [])
        {
            // A null method name looks up the empty key, which was filtered out, so that input
            // always gets a new entry.
            existingInputs.TryGetValue(methodInput.Name ?? string.Empty, out ActionVariableDynamicMeta? existingInput);
            if (existingInput is null)
            {
                existingInput = new ActionVariableDynamicMeta(caller);
            }
            else if (existingInput.Type != methodInput.Type)
            {
                // A changed type discards the old parameter value; with the same type it is kept.
                existingInput.Parameter = new PelvevanParameter();
            }

            // This copy leaves Parameter untouched, which is how entered values survive a reload.
            CopyInputDefinition(methodInput, existingInput);
            reloaded.Add(existingInput);
        }

        // Caller inputs with no matching method input are left out of the new list.
        caller.MethodId = method.ActionId;
        caller.MethodName = method.Name;
        caller.RequiredParameters = reloaded;
        // WaitForCompletion is only switched on here when the method returns variables, never
        // switched off.
        if (method.ReturnVariablesMeta?.Count > 0) caller.WaitForCompletion = true;
    }

    private static bool InputDefinitionMatches(ActionVariableDynamicMeta callerInput, ActionVariableMeta methodInput)
    {
        // Only these five fields are compared, so a change to Description alone still counts as
        // current.
        return string.Equals(callerInput.Name, methodInput.Name, StringComparison.Ordinal)
            && callerInput.Type == methodInput.Type
            && callerInput.IsRequired == methodInput.IsRequired
            && string.Equals(callerInput.BusinessEntityName, methodInput.BusinessEntityName, StringComparison.Ordinal)
            && string.Equals(callerInput.BusinessEntityValue, methodInput.BusinessEntityValue, StringComparison.Ordinal);
    }

    private static void CopyInputDefinition(ActionVariableMeta source, ActionVariableDynamicMeta target)
    {
        target.BusinessEntityName = source.BusinessEntityName;
        target.BusinessEntityValue = source.BusinessEntityValue;
        target.Description = source.Description;
        target.Type = source.Type;
        target.EditMode = source.EditMode;
        target.IsRequired = source.IsRequired;
        target.Name = source.Name;
        target.ParseMode = source.ParseMode;
        target.Source = source.Source;
        target.Variable = source.Variable;
        target.SourceAction = source.SourceAction;
        target.LocalName = source.LocalName;
        target.AccessType = source.AccessType;
        target.LookupName = source.LookupName;
        target.FileType = source.FileType;
        target.RequiresType = source.RequiresType;
    }
}
