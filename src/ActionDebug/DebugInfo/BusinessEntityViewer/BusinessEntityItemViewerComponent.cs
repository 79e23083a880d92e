using Pelvevan.Blazor.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer
{
    /// <summary>
    /// BusinessEntityItemViewerComponent is a component used to display the details of a business entity item.
    /// It is responsible for rendering the display text and handling the walkthrough of the item.
    /// </summary>
    public class BusinessEntityItemViewerComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// DisplayText is a string that represents the text to be displayed for the business entity item.
        /// </summary>
        [Parameter] public string DisplayText { get; set; }

        /// <summary>
        /// BusinessEntityViewModel is a model that represents the business entity item.
        /// It contains all the necessary data for displaying the business entity item.
        /// </summary>
        [Parameter] public BusinessEntityTreeViewModel BusinessEntityViewModel { get; set; }

        /// <summary>
        /// OnWalkThoroughClicked is an event callback that is triggered when the walkthrough of the business entity item is initiated.
        /// </summary>
        [Parameter] public EventCallback<string> OnWalkThoroughClicked { get; set; }

        /// <summary>
        /// Three shapes: a primitive leaf shows "name :" and its value, an expanded node shows a
        /// caret-down, and a collapsed node shows a caret-right plus its ValueToString preview.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Primitive leaves get no click handler, so they can never be expanded.
            if (BusinessEntityViewModel.IsPrimitiveDataType)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "debug-businessEntity mb-1");
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "fst-italic ");
                builder.AddContent(4, DisplayText + " :");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "debug-businessEntity mb-1 ms-1");
                builder.OpenElement(7, "span");
                // For example, a boolean leaf holding true gets "fst-italic  text-success ".
                builder.AddAttribute(8, "class", $"fst-italic {(BusinessEntityViewModel.IsDataType ? "type" : "")} {CheckForBooleanValue()} ");
                builder.AddContent(9, BusinessEntityViewModel.Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (BusinessEntityViewModel.IsSelected)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "debug-businessEntity hand mb-1");
                // The callback passes DisplayText back to the parent, which uses it to find the
                // clicked node.
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnWalkThoroughClicked.InvokeAsync(DisplayText)));
                builder.OpenElement(13, "span");
                builder.AddContent(14, DisplayText);
                builder.CloseElement();
                builder.AddMarkupContent(15, "\n            ");
                builder.AddMarkupContent(16, "<span class=\"ms-1 me-2\"><i class=\"fas fa-caret-down\"></i></span>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "debug-businessEntity hand mb-1");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnWalkThoroughClicked.InvokeAsync(DisplayText)));
                builder.OpenElement(20, "span");
                builder.AddContent(21, DisplayText);
                builder.CloseElement();
                builder.AddMarkupContent(22, "\n            ");
                builder.AddMarkupContent(23, "<span class=\"ms-1 me-2\"><i class=\"fas fa-caret-right \"></i></span>");
                builder.CloseElement();

                // The preview only appears while the node is collapsed; once expanded, its
                // children show the detail.
                if (!string.IsNullOrEmpty(BusinessEntityViewModel.ValueToString))
                {
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "debug-businessEntity mb-1 ms-2");
                    builder.OpenElement(26, "span");
                    builder.AddAttribute(27, "class", "fst-italic ");
                    builder.AddContent(28, ": " + BusinessEntityViewModel.ValueToString + " ");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively on the text form, so both True and "TRUE" map to
        /// text-success. Null, non-boolean rows and other text get no colour class.
        /// </summary>
        private string CheckForBooleanValue()
        {
            if (BusinessEntityViewModel.IsBooleanType)
            {
                var value = BusinessEntityViewModel.Value?.ToString()?.ToLower();
                if (value == "false")
                {
                    return "text-danger";
                }
                else if (value == "true")
                {
                    return "text-success";
                }
            }
            return "";
        }
    }
}
