/*
 * Renders a clickable info icon whose colour class depends on IsError, and makes the icon blink
 * for either colour that UpdateStatus can assign. The colour is recomputed every time parameters
 * are set and again on each click. A click also forwards to the parent through OnStatusClick.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionConfirmationStatus : PelvevanSolutionComponentBase
    {
        [Parameter] public string ConnectionString { get; set; }
        [Parameter] public string IconClass { get; set; }
        [Parameter] public bool IsError { get; set; }
        [Parameter] public EventCallback OnStatusClick { get; set; }

      
        private string iconColor;
       
        private string serverStatusMessage = "Name or Source Error";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only the two colours UpdateStatus assigns turn blinking on, so the icon blinks once
            // any update has run. It stays still only while iconColor is still null.
            bool isBlinking = iconColor == "text-warning" || iconColor == "text-danger";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "status-icon");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StatusClicked));
            // Stops the click from bubbling to enclosing elements, such as a graph node, that may
            // have their own onclick handlers.
            builder.AddEventStopPropagationAttribute(3, "onclick", true);
            builder.OpenElement(4, "i");
            // Builds the class list by plain concatenation. For example, with IsError true and
            // IconClass "small", the result is "fas fa-info-circle text-danger small
            // blinking-icon". A null IconClass just adds nothing between the spaces.
            builder.AddAttribute(5, "class", "fas fa-info-circle " + iconColor + " " + IconClass + " " + (isBlinking ? "blinking-icon" : ""));
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            await UpdateStatus();
        }

        private async Task UpdateStatus()
        {
            if (IsError)
            {
                iconColor = "text-danger";
            }
            else
            {
                iconColor = "text-warning";
            }
            serverStatusMessage = "Name or Source Error";
            // Marshals the re-render request onto the renderer's dispatcher. This keeps it valid
            // whether UpdateStatus is reached from the lifecycle or from the click handler.
            await InvokeAsync(StateHasChanged);
        }

        private async Task StatusClicked()
        {
            // Refreshes the icon state before notifying the parent, so the parent's handler runs
            // after the colour has been reapplied.
            await UpdateStatus();
            await OnStatusClick.InvokeAsync();
        }
    }
}
