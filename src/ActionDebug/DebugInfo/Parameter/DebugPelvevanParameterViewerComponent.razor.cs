using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;

public partial class DebugPelvevanParameterViewerComponent
{
    [Parameter] public PelvevanParameter Parameter { get; set; }
    [Parameter] public string ParameterName { get; set; }
    [Parameter] public ISetVariableItem SetVariableItem { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public bool ShowInformation { get; set; } = true;
    [Parameter] public List<ActionVariableMeta> IncomingVariableMetaList { get; set; }
    [Parameter] public string FileDataName { get; set; }
    [Parameter] public int ParameterIndex { get; set; }
    [Parameter] public bool IsIntValue { get; set; } = false;

    /// <summary>
    /// Handle when the model parameter is missing
    /// </summary>
    protected override void OnParametersSet()
    {
        // Parameter is replaced with an empty instance so the markup and helpers can read its
        // type, value, result and name without null checks.
        if (Parameter == null)
        {
            Parameter = new();
        }
    }

    /// <summary>
    /// Gets the parameter value based on the parameter type and set variable item type.
    /// </summary>
    /// <returns>
    /// A string representing the value of the parameter. 
    /// If <see cref="IsIntValue"/> is true, returns the integer value of the parameter. 
    /// For a <see cref="SetTextVariableItem"/> or <see cref="SetNumberVaribaleItem"/>, returns the parameter's value. 
    /// For a <see cref="SetDateTimeVariableItem"/>, returns the name of the action variable meta with a matching ID. 
    /// For other types, returns the parameter's value.
    /// </returns>
    private string GetParameterValue()
    {
        string value = "";
        if (IsIntValue)
        {
            // Operator inputs such as Round or date additions pass IsIntValue, so IntValue is
            // shown instead of Value.
            value = Parameter.IntValue.ToString();
        }
        else
        {
            switch (SetVariableItem)
            {
                case SetTextVariableItem:
                case SetNumberVaribaleItem:
                    value = Parameter.Value;
                    break;
                case SetDateTimeVariableItem:
                    // Date-time items hold a variable ID in Value, so the shown text is the
                    // matching variable's name; with no match the value stays empty.
                    // IncomingVariableMetaList must be set when SetVariableItem is a date-time
                    // item.
                    var meta = IncomingVariableMetaList
                        .FirstOrDefault(x => x.ID == Parameter.Value);
                    if (meta != null)
                    {
                        value = meta.Name;
                    }

                    break;
                default:
                    value = Parameter.Value;
                    break;
            }
        }

        return value;
    }


    /// <summary>
    /// Retrieves the name of an incoming variable based on its ID.
    /// </summary>
    /// <param name="id">The ID of the incoming variable to find.</param>
    /// <returns>
    /// The name of the incoming variable with the specified ID if found; 
    /// otherwise, an empty string.
    /// </returns>
    private string IncomingVariableValue(string id)
    {
        string value = "";

        // Both the update target and the data file name are looked up here;
        // IncomingVariableMetaList must not be null when either is shown.
        var incomingVar = IncomingVariableMetaList
            .FirstOrDefault(x => x.ID == id);

        if (incomingVar != null)
        {
            value = incomingVar.Name;
        }

        return value;
    }

    /// <summary>
    /// Generates the display name for an action parameter based on the available properties.
    /// </summary>
    /// <returns>
    /// A string representing the display name of the parameter. 
    /// If <see cref="ParameterName"/> is not null or empty, it returns that value. 
    /// If <see cref="ParameterIndex"/> is greater than 0, returns the parameter index with a "th" suffix. 
    /// Otherwise, returns the name from <see cref="Parameter" />.
    /// </returns>
    private string ShowParameterName()
    {
        string paramName = "";
        if (!string.IsNullOrEmpty(ParameterName))
        {
            paramName = ParameterName;
        }
        else
        {
            // An index of 0 is treated as unset and falls back to the parameter's own name.
            if (ParameterIndex > 0)
            {
                // Every index gets the "th" suffix, so 1 shows as "1th" and 2 as "2th".
                paramName = $"{ParameterIndex}th";
            }
            else
            {
                paramName = Parameter.Name;
            }
        }

        return paramName;
    }
}
