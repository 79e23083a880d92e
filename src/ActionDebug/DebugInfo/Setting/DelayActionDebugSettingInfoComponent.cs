/*
 * Renders a delay action's wait time as a bold label followed by an italic minutes:seconds value
 * built by ConvertTimeSpan.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class DelayActionDebugSettingInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter] public DelayAction DelayAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-items-center");
        builder.AddMarkupContent(2, "<div><b>Delay Time :</b></div>\n\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "ms-3");
        builder.AddAttribute(5, "style", "font-style:italic;");
        builder.AddContent(6, ConvertTimeSpan());
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The minutes part counts all whole minutes, so hours are folded into it. For example, 3725
    /// seconds shows as "62:05".
    /// </summary>
    private string ConvertTimeSpan()
    {
        var time = TimeSpan.FromSeconds(DelayAction.Seconds);
        // The int cast drops the fraction of TotalMinutes, and both fields pad to two digits: 125
        // seconds gives TotalMinutes 2.083 and shows as 02:05, while 7 seconds shows as 00:07.
        return $"{(int)time.TotalMinutes:00}:{time.Seconds:00}";
    }

}
