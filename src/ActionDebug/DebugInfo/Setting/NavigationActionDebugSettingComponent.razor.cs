/*
 * Shows a navigation action's target as a name and value row, and renders nothing at all when the
 * Navigation string is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class NavigationActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public NavigationAction NavigationAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Returning before any frame is added leaves the render tree empty, so the parent shows no
        // row at all rather than a row with a blank value.
        if (string.IsNullOrEmpty(NavigationAction.Navigation))
            return;
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "row-item");
        __builder.AddMarkupContent(2, "<div class=\"name\">\n            Navigation\n        </div>\n        ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "value");
        __builder.AddContent(5, NavigationAction.Navigation);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
