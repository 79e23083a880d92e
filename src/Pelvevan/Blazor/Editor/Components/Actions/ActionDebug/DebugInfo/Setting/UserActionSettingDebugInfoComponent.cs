/*
 * Renders a user action's settings as name/value rows with a hand-built render tree: target
 * controller, the two flags through RenderFlag, then the display label. Each row is a div holding
 * a name div and a value div. Sequence numbers are fixed per position so Blazor's diffing can
 * match rows between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Core;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

/// <summary>
/// Shows a user action's settings for the debugger's Setting tab: the target controller, the Allow Cancel
/// and Allow Bulk flags as check or cross icons, and the display label.
/// </summary>
public class UserActionSettingDebugInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter] public UserAction UserAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item");
        builder.AddMarkupContent(2, "<div class=\"name\">Target Controller</div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "value");
        // UserAction is read without a null check, so the parameter must be set before the first
        // render.
        builder.AddContent(5, UserAction.TargetController);
        builder.CloseElement();
        builder.CloseElement();

        // Each flag takes a block of sequence numbers at its base (10 and 20), and RenderFlag uses
        // offsets 0 to 6, so the blocks overlap neither each other nor the label row at 30.
        RenderFlag(builder, 10, "Allow Cancel", UserAction.AllowCancel);
        RenderFlag(builder, 20, "Allow Bulk", UserAction.AllowBulk);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "row-item");
        builder.AddMarkupContent(32, "<div class=\"name\">Display Label</div>");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "value");
        // A missing DisplayLabel gives an empty value cell instead of an exception.
        builder.AddContent(35, UserAction.DisplayLabel?.Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderFlag(RenderTreeBuilder builder, int sequence, string name, bool value)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "row-item");
        builder.AddMarkupContent(sequence + 2, "<div class=\"name\">" + name + "</div>");
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "value");
        builder.OpenElement(sequence + 5, "i");
        // True gives a green check-square icon, false a red cross-circle icon.
        builder.AddAttribute(sequence + 6, "class", "fas " + (value ? "fa-check-square text-success" : "fa-times-circle text-danger"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
