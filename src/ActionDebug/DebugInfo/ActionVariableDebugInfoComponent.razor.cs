/*
 * Renders a debug table of action variables, one row per variable with its name, its type and a
 * result cell chosen by type. BuildRenderTree writes the table shell and the name and type cells,
 * then passes each non-null value to RenderResult. RenderResult either renders the value inline or
 * hands it to a child viewer component. Files values also get a modal dialog from
 * RenderFilesDialog. The showDialog and openFilesVariable fields together decide which of those
 * dialogs is visible, and the click, close and Ok handlers all change that shared state.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Components.General;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public class ActionVariableDebugInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public List<ActionVariable> ActionVariables { get; set; }

    /// <summary>
    /// Shared by every Files row. A row's dialog shows only when this is true and openFilesVariable
    /// is that row's variable.
    /// </summary>
    private bool showDialog = false;

    /// <summary>
    /// Set by a Files row's click handler and compared by reference in RenderFilesDialog. Closing a
    /// dialog clears only showDialog, not this field.
    /// </summary>
    private ActionVariable openFilesVariable;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty list returns early with one message element and no table.
        if (ActionVariables == null || ActionVariables.Count == 0)
        {
            builder.AddMarkupContent(80, "<div>There are no variables</div>");
            return;
        }

        // Sequence numbers are fixed per source position, as Blazor's diffing expects, so every
        // row in the loop reuses the same numbers.
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "table");
        builder.AddAttribute(2, "class", "table table-striped  table-hover");
        builder.AddMarkupContent(3, "<thead><tr><th width=\"20%\">Name</th>\n                    <th width=\"20%\">Type</th>\n                    <th width=\"60%\">Result</th></tr></thead>\n            ");
        builder.OpenElement(4, "tbody");

        foreach (var variable in ActionVariables)
        {
            builder.OpenElement(5, "tr");

            builder.OpenElement(6, "td");
            // TrimName drops a scope prefix such as Local: before display.
            builder.AddContent(7, TrimName(variable.Name));
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n                        ");

            builder.OpenElement(9, "td");
            builder.AddAttribute(10, "class", "type");
            builder.AddContent(11, variable.Type.ToString());
            builder.CloseElement();

            // A null value shows the literal Null and skips RenderResult, so every branch there
            // can assume Variable is non-null.
            if (variable.Variable == null)
            {
                builder.AddMarkupContent(12, "<td>\n                                Null\n                            </td>");
            }
            else
            {
                RenderResult(builder, variable);
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Writes the result cell for a non-null variable. Most branches open their own td, while
    /// BusinessEntity and BusinessEntityList add their component without opening a td here.
    /// </summary>
    private void RenderResult(RenderTreeBuilder builder, ActionVariable variable)
    {
        switch (variable.Type)
        {
            case ActionVariableTypes.Text:
                builder.OpenElement(13, "td");
                builder.OpenComponent<TextBasedDataDebugInfoComponent>(14);
                builder.AddComponentParameter(15, "ActionVariable", variable);
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.Number:
                builder.OpenElement(16, "td");
                // The value is passed as an object, so its ToString text is rendered.
                builder.AddContent(17, variable.Variable);
                builder.CloseElement();
                break;

            case ActionVariableTypes.Json:
            case ActionVariableTypes.Xml:
            case ActionVariableTypes.Html:
            case ActionVariableTypes.Csv:
            case ActionVariableTypes.Date:
                builder.OpenElement(18, "td");
                builder.OpenComponent<TextBasedDataDebugInfoComponent>(19);
                builder.AddComponentParameter(20, "ActionVariable", variable);
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.DataTable:
                builder.OpenElement(21, "td");
                builder.OpenComponent<DataTableDebuginfoComponent>(22);
                builder.AddComponentParameter(23, "ActionVariable", variable);
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.TextArray:
            case ActionVariableTypes.NumberArray:
                builder.OpenElement(24, "td");
                builder.OpenComponent<ArrayDebugInfoComponent>(25);
                builder.AddComponentParameter(26, "ActionVariable", variable);
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.Data:
            case ActionVariableTypes.Image:
                builder.OpenElement(27, "td");
                builder.OpenComponent<DataPreviewerPopupComponent>(28);
                // ConvertDataToByte casts the value to a byte array.
                builder.AddComponentParameter(29, "Data", ConvertDataToByte(variable));
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.NamedData:
                // Unboxing needs exactly a KeyValuePair<string, byte[]>, and any other runtime
                // type throws InvalidCastException. The key becomes the previewer label.
                var namedData = (KeyValuePair<string, byte[]>)variable.Variable;
                builder.OpenElement(30, "td");
                builder.OpenComponent<DataPreviewerPopupComponent>(31);
                builder.AddComponentParameter(32, "Label", namedData.Key);
                builder.AddComponentParameter(33, "Data", namedData.Value);
                builder.CloseComponent();
                builder.CloseElement();
                break;

            case ActionVariableTypes.BusinessEntity:
                builder.OpenComponent<BusinessEntityDebugInfoComponent>(34);
                builder.AddComponentParameter(35, "ActionVariable", variable);
                builder.CloseComponent();
                break;

            case ActionVariableTypes.BusinessEntityList:
                builder.OpenComponent<BusinessEntityListDebugInfoComponent>(36);
                builder.AddComponentParameter(37, "ActionVariable", variable);
                builder.CloseComponent();
                break;

            case ActionVariableTypes.Boolean:
                // The colour comes from the lowercased text: True gives text-success and False
                // gives text-danger. Any other text also gets text-success.
                var text = variable.Variable.ToString();
                builder.OpenElement(38, "td");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", text.ToLower() == "false" ? "text-danger" : "text-success");
                builder.AddContent(41, text);
                builder.CloseElement();
                builder.CloseElement();
                break;

            case ActionVariableTypes.Files:
                builder.OpenElement(42, "td");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "hand");
                // The clicked variable is remembered so that only its files dialog opens.
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { openFilesVariable = variable; showDialog = true; }));
                builder.AddMarkupContent(46, "\n                                            Show files\n                                        ");
                builder.CloseElement();
                builder.AddMarkupContent(47, "\n                                        ");
                // Each Files row renders its own dialog in the same cell, open or not, and
                // RenderFilesDialog decides its visibility.
                RenderFilesDialog(builder, variable);
                builder.CloseElement();
                break;

            default:
                // Types without a branch get a placeholder cell.
                builder.AddMarkupContent(79, "<td>Not Implemented</td>");
                break;
        }
    }

    /// <summary>
    /// Builds one modal dialog per Files row, listing that row's files as previewers.
    /// VisibleChanged, the OnClose event and the Ok button each write showDialog, and the dialog
    /// hides on the next render once it is false.
    /// </summary>
    private void RenderFilesDialog(RenderTreeBuilder builder, ActionVariable variable)
    {
        builder.OpenComponent<SfDialog>(48);
        builder.AddComponentParameter(49, "AllowDragging", true);
        builder.AddComponentParameter(50, "ShowCloseIcon", true);
        builder.AddComponentParameter(51, "CloseOnEscape", true);
        builder.AddComponentParameter(52, "IsModal", true);
        builder.AddComponentParameter(53, "Width", "600px");
        builder.AddComponentParameter(54, "MinHeight", "400px");
        // Example: with two Files rows A and B, clicking B sets openFilesVariable to B and
        // showDialog to true. This is then true only for B's dialog, and A's stays hidden.
        builder.AddComponentParameter(55, "Visible", showDialog && ReferenceEquals(openFilesVariable, variable));
        builder.AddComponentParameter(56, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDialog = value));
        builder.AddAttribute(57, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogEvents>(58);
            dialog.AddComponentParameter(59, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showDialog = false));
            dialog.CloseComponent();
            dialog.AddMarkupContent(60, "\n                                            ");

            dialog.OpenComponent<DialogTemplates>(61);
            dialog.AddAttribute(62, "Header", (RenderFragment)(header =>
            {
                header.AddMarkupContent(63, "<div>\n                                                        Files Preview\n                                                    </div>");
            }));
            dialog.AddAttribute(64, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(65, "div");
                if (variable != null)
                {
                    // The value must be a sequence of name and byte-array pairs. Each pair becomes
                    // one previewer labelled with its key, and an empty sequence leaves an empty
                    // div.
                    var files = (IEnumerable<KeyValuePair<string, byte[]>>)variable.Variable;
                    foreach (var file in files)
                    {
                        content.OpenElement(66, "div");
                        content.AddAttribute(67, "class", "m-3");
                        content.OpenComponent<DataPreviewerPopupComponent>(68);
                        content.AddComponentParameter(69, "Label", file.Key);
                        content.AddComponentParameter(70, "Data", file.Value);
                        content.CloseComponent();
                        content.CloseElement();
                    }
                }
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(71, "\n                                            ");

            dialog.OpenComponent<DialogButtons>(72);
            dialog.AddAttribute(73, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(74);
                buttons.AddComponentParameter(75, "IsPrimary", true);
                buttons.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = false));
                buttons.AddAttribute(77, "ChildContent", (RenderFragment)(label => label.AddContent(78, "Ok")));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Checks the prefixes Cascaded:, Local: and Index: in that order and removes the first one
    /// found, so Local:total becomes total. Replace removes every occurrence of the matched text. A
    /// name with none of the prefixes is returned unchanged.
    /// </summary>
    private string TrimName(string name)
    {
        if (name.StartsWith("Cascaded:"))
        {
            return name.Replace("Cascaded:", "");
        }
        else if (name.StartsWith("Local:"))
        {
            return name.Replace("Local:", "");
        }
        else if (name.StartsWith("Index:"))
        {
            return name.Replace("Index:", "");
        }
        return name;
    }

    /// <summary>
    /// Returns null for a null value and otherwise casts to byte[], which throws for any other
    /// type.
    /// </summary>
    private byte[] ConvertDataToByte(ActionVariable actionVariable)
    {
        if (actionVariable.Variable == null)
        {
            return null;
        }

        return (byte[])actionVariable.Variable;
    }
}
