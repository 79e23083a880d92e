/*
 * Renders the edit card for a delay action. Its single field is a duration held as a whole number
 * of seconds, and it is edited through the time picker component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.DelayActions
{
    public class DelayEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter] public DelayAction DelayAction { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>Delay : </label></div></div>\n    ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.OpenComponent<TimePickerComponent>(6);
            builder.AddComponentParameter(7, "TimeSpan", DelayAction.Seconds);
            // The picker reports a new total in seconds. Because this component is the callback's
            // receiver, it re-renders afterwards and passes the updated Seconds back to the picker
            // as its TimeSpan.
            builder.AddComponentParameter(8, "OnTimeChange",
                EventCallback.Factory.Create<int>(this, second => DelayAction.Seconds = second));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
