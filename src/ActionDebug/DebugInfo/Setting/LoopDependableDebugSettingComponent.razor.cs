/*
 * Shows the loop target of any loop-dependable item in one flex row, with placeholder text when
 * the target is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class LoopDependableDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public ILoopDependable LoopDependable { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "d-flex align-items-center");
        __builder.AddMarkupContent(2, "<div><b>Loop Target :</b></div>\n\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "ms-3");
        __builder.AddAttribute(5, "style", "font-style:italic;");
        // The target string is shown as it is, not looked up as a variable, and AddContent encodes
        // it as text rather than markup.
        __builder.AddContent(6, string.IsNullOrEmpty(LoopDependable.LoopTarget) ? "No Loop Selected" : LoopDependable.LoopTarget);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
