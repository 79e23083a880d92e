/*
 * Code-behind that takes the list of required parameter metadata for its debug display.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;

public partial class MethodCallerActionDebugRequiredParameterComponent
{
    [Parameter] public List<ActionVariableDynamicMeta> RequiredParameters { get; set; }
}
