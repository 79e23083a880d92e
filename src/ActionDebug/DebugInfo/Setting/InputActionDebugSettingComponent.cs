/*
 * Renders an input action's label parameter inside a wrapper div, using the shared parameter
 * viewer titled Input Label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class InputActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public InputAction InputAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class");
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(2);
        // The viewer receives the Label parameter object, not a resolved string, so
        // DebugPelvevanParameterViewerComponent decides how it is displayed.
        builder.AddComponentParameter(3, "Parameter", InputAction.Label);
        builder.AddComponentParameter(4, "ParameterName", "Input Label");
        builder.CloseComponent();
        builder.CloseElement();
    }
}
