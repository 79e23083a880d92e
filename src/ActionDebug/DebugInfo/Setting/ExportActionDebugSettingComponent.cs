/*
 * Renders an export action's debug settings: two name/value rows read from FolderName and
 * TemplateName. When the template has parameters, it adds one parameter viewer per template
 * parameter under a Template Parameters heading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class ExportActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public ExportAction ExportAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item");
        builder.AddMarkupContent(2, "<div class=\"name\">\n        File Type\n    </div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "value");
        builder.AddContent(5, ExportAction.FolderName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row-item");
        builder.AddMarkupContent(9, "<div class=\"name\">\n        Template\n    </div>\n    ");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "value");
        builder.AddContent(12, ExportAction.TemplateName);
        builder.CloseElement();
        builder.CloseElement();

        // The block needs TemplateParameters to exist and to hold at least one entry; a null
        // holder or an empty list shows no heading at all.
        if (ExportAction.TemplateParameters is not null && ExportAction.TemplateParameters.Parameters.Count > 0)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "variable");
            builder.AddMarkupContent(15, "<div class=\"variable-name\">\n            Template Parameters\n        </div>");

            // Each pass reuses sequence numbers 16 to 20, which Blazor allows because they mark
            // the source position, not the item; each viewer is labelled with the parameter's own
            // Name.
            foreach (PelvevanParameter parameter in ExportAction.TemplateParameters.Parameters)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "variable-content");
                builder.OpenComponent<DebugPelvevanParameterViewerComponent>(18);
                builder.AddComponentParameter(19, "Parameter", parameter);
                builder.AddComponentParameter(20, "ParameterName", parameter.Name);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
