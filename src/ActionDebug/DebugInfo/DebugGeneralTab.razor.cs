/*
 * Builds the general tab of an action's debug view. A general info component is shown for any
 * action, followed by a Display Label parameter viewer only when the action is a UserAction.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.General;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;

public class DebugGeneralTab : PelvevanSolutionComponentBase
{
    [Parameter]
    public IAction Action { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "debug-content p-3");

        builder.OpenComponent<ActionBasDebugGeneralInfoComponent>(2);
        builder.AddComponentParameter(3, "Action", Action);
        builder.CloseComponent();

        // Other IAction types get only the general info block.
        if (Action is UserAction userAction)
        {
            builder.OpenComponent<DebugPelvevanParameterViewerComponent>(4);
            builder.AddComponentParameter(5, "Parameter", userAction.DisplayLabel);
            builder.AddComponentParameter(6, "ParameterName", "Display Label");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
