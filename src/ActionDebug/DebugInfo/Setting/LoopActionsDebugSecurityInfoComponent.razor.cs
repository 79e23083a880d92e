/*
 * Renders the debug view of a loop action's target: a notice when no target is set, otherwise a
 * heading plus the incoming variables whose ID matches the target, handed to the variable debug
 * viewer.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class LoopActionsDebugSecurityInfoComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public LoopAction LoopAction { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (string.IsNullOrEmpty(LoopAction.LoopTarget))
        {
            __builder.AddMarkupContent(0, "<div style=\"font-size:larger;\"><b>No Target Selected</b></div>");
        }
        else
        {
            __builder.AddMarkupContent(1, "<div style=\"font-size:larger;font-style:italic;\"><b>Loop Target :</b></div>\n    ");
            __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.ActionVariableDebugInfoComponent>(2);
            // Filters the incoming cascaded variables by ID equality with LoopTarget; with no
            // match an empty list is passed, and several variables sharing that ID would all be
            // passed.
            __builder.AddComponentParameter(3, "ActionVariables", (object)((IEnumerable<Pelvevan.Models.Actions.ActionVariable>)LoopAction.IncomingCascadedVariables).Where<Pelvevan.Models.Actions.ActionVariable>((Func<Pelvevan.Models.Actions.ActionVariable, bool>)(x => x.ID == LoopAction.LoopTarget)).ToList<Pelvevan.Models.Actions.ActionVariable>());
            __builder.CloseComponent();
        }
    }
}
