/*
 * Renders the three inputs of a save-file action, file data, file name and destination path, each
 * through the shared parameter viewer inside one wrapper div. Each viewer gets the action's
 * parameter object plus a fixed label as ParameterName, so the labels do not depend on the data.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class SaveActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public SaveFileAction SaveAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Each viewer has its own sequence number, so the three instances of the same component
        // type stay distinct when the tree is diffed.
        __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(1);
        __builder.AddComponentParameter(2, "Parameter", (object)this.SaveAction.FileData);
        __builder.AddComponentParameter(3, "ParameterName", (object)"Selected File");
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\n    ");
        __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(5);
        __builder.AddComponentParameter(6, "Parameter", (object)this.SaveAction.FileName);
        __builder.AddComponentParameter(7, "ParameterName", (object)"File Name");
        __builder.CloseComponent();
        __builder.AddMarkupContent(8, "\n    ");
        __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(9);
        __builder.AddComponentParameter(10, "Parameter", (object)this.SaveAction.Path);
        __builder.AddComponentParameter(11, "ParameterName", (object)"Distination Path");
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
