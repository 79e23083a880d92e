/*
 * Renders a download action's debug settings: a parameter viewer for the file name, then a
 * Selected File row whose text IncomingVariableValue derives from the FileData parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class DownloadActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter] public DownloadAction DownloadAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class");
        builder.OpenComponent<DebugPelvevanParameterViewerComponent>(2);
        builder.AddComponentParameter(3, "Parameter", DownloadAction.FileName);
        builder.AddComponentParameter(4, "ParameterName", "File Name");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n\n");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row-item");
        builder.AddMarkupContent(8, "<div class=\"name\">Selected File</div>\n    ");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "value");
        builder.AddContent(11, IncomingVariableValue());
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// When FileData is a Variable, its Value holds a variable ID. That ID is matched against the
    /// cascaded metadata and replaced by that variable's Name, or by an empty string if no entry
    /// matches. For any other parameter type, the Value itself is shown. For example, a variable
    /// reference whose ID is found displays the variable's name, while a non-variable value
    /// displays exactly as stored.
    /// </summary>
    private string IncomingVariableValue()
    {
        string name = "";

        if (DownloadAction.FileData.ParameterType == PelvevanParameterType.Variable)
        {
            ActionVariableMeta? meta = DownloadAction.IncomingCascadedVariablesMeta.FirstOrDefault(x => x.ID == DownloadAction.FileData.Value);

            if (meta is not null)
            {
                name = meta.Name;
            }

            return name;
        }
        else
        {
            return DownloadAction.FileData.Value;
        }
    }
}
