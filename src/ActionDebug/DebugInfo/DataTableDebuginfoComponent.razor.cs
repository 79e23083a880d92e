/*
 * Shows a clickable DataTable (n) label with a DataTable variable's row count and opens a modal
 * DataTableViewer over that table. OnParametersSet stores the table in dataTable, and
 * BuildRenderTree reads it for both the count and the viewer. Clicking the label sets showDialog,
 * and the dialog's VisibleChanged and Closed handlers reset it.
 */
using System.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public class DataTableDebuginfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public ActionVariable ActionVariable { get; set; }
    
    private bool showDialog = false;

    private DataTable dataTable;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hand");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = true));
        builder.AddMarkupContent(3, "\n    DataTable (");
        // The null-conditional keeps a missing table from throwing, and the count then renders
        // empty.
        builder.AddContent(4, dataTable?.Rows.Count);
        builder.AddMarkupContent(5, ")\n");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");

        builder.OpenComponent<SfDialog>(7);
        builder.AddComponentParameter(8, "IsModal", true);
        builder.AddComponentParameter(9, "Height", "80vh");
        builder.AddComponentParameter(10, "Width", "80vw");
        builder.AddComponentParameter(11, "ShowCloseIcon", true);
        builder.AddComponentParameter(12, "Visible", showDialog);
        // Writes visibility changes made by the dialog itself back into showDialog.
        builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDialog = value));
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(15);
            dialog.AddAttribute(16, "Content", (RenderFragment)(content =>
            {
                content.OpenComponent<DataTableViewer>(17);
                content.AddComponentParameter(18, "DataTable", dataTable);
                content.CloseComponent();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(19, "\n    ");

            dialog.OpenComponent<DialogEvents>(20);
            dialog.AddComponentParameter(21, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, () => showDialog = false));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A value that is not a DataTable leaves the field unchanged, so an earlier table stays in
    /// use, or null on the first render.
    /// </summary>
    protected override void OnParametersSet()
    {
        var d = ActionVariable.Variable as DataTable;

        if (d is not null)
            dataTable = d;
    }
}
