/*
 * Renders a load-file action's debug settings: a Load Type row showing the LoadingFileType value,
 * then the file path parameter in the shared parameter viewer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class LoadActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public LoadFileAction LoadAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item");
        builder.AddMarkupContent(2, "<div class=\"name\">\n        Load Type\n    </div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "value");
        builder.AddContent(5, LoadAction.LoadingFileType);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class");
        // The path is passed as a parameter object, so the viewer applies its own display rules to
        // it, whether it refers to a variable or holds a literal value.
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(9);
        builder.AddComponentParameter(10, "Parameter", LoadAction.Path);
        builder.AddComponentParameter(11, "ParameterName", "File Path");
        builder.CloseComponent();
        builder.CloseElement();
    }
}
