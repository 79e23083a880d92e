/*
 * Shows a clickable Array (n) label for a text or number array variable and a modal list of its
 * items. OnParametersSet converts the value into the arrayList field of strings, and
 * BuildRenderTree reads that field for both the count and the list. Clicking the label sets
 * showDialog, and the dialog's VisibleChanged and Closed handlers reset it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public class ArrayDebugInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public ActionVariable ActionVariable { get; set; }
    
    private bool showDialog = false;
    
    // List of strings for display
    private List<string> arrayList;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hand");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDialog = true));
        builder.AddMarkupContent(3, "\n    Array (");
        // Null until a conversion has set the list, in which case the parentheses render empty.
        builder.AddContent(4, arrayList?.Count);
        builder.AddMarkupContent(5, ")\n");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");

        builder.OpenComponent<SfDialog>(7);
        builder.AddComponentParameter(8, "IsModal", true);
        builder.AddComponentParameter(9, "Height", "80vh");
        builder.AddComponentParameter(10, "Width", "80vw");
        builder.AddComponentParameter(11, "ShowCloseIcon", true);
        builder.AddComponentParameter(12, "Visible", showDialog);
        builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDialog = value));
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(15);
            dialog.AddAttribute(16, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(17, "ul");
                content.AddAttribute(18, "class", "list-group");
                // A null list renders an empty ul instead of throwing.
                foreach (var item in arrayList ?? new List<string>())
                {
                    content.OpenElement(19, "li");
                    content.AddAttribute(20, "class", "list-group-item");
                    content.AddContent(21, item);
                    content.CloseElement();
                }
                content.CloseElement();
            }));
            dialog.CloseComponent();
            dialog.AddMarkupContent(22, "\n    ");

            dialog.OpenComponent<DialogEvents>(23);
            dialog.AddComponentParameter(24, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, () => showDialog = false));
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Only List&lt;string&gt; and List&lt;decimal&gt; are recognised. For any other value,
    /// arrayList keeps what it held before, which is null on the first render. A string list is
    /// assigned by reference, so the view shows that same list.
    /// </summary>
    protected override void OnParametersSet()
    {
        var variable = ActionVariable.Variable;
        
        // If it's already a string list, no conversion needed
        if (variable is List<string> stringList)
        {
            arrayList = stringList;
        }
        // If it's a decimal list, convert to strings using ToList()
        else if (variable is List<decimal> decimalList)
        {
            // Each decimal uses its default ToString, so 2.50m shows as 2.50 with the current
            // culture's decimal separator.
            arrayList = decimalList.Select(x => x.ToString()).ToList();
        }
    }
}
