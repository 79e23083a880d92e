/*
 * Code-behind for a Blazor debug panel that takes a debug handler from a cascading value and turns
 * each breakpoint choice into the matching awaited handler call.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Core;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;

public partial class ActionDebugInformationComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Filled only by an ancestor cascading value with this exact name; NextDebugAction assumes it
    /// is set.
    /// </summary>
    [CascadingParameter(Name = "ActionDebugHandler")] public ActionDebugHandler? ActionDebugHandler { get; set; }
    [Parameter] public IAction? Action { get; set; }

    /// <summary>
    /// Each listed choice maps to one handler call; any unlisted value does nothing.
    /// </summary>
    private async Task NextDebugAction(BreakpointResult breakpointResult)
    {
        switch (breakpointResult)
        {
            case BreakpointResult.Continue:
                await ActionDebugHandler!.ContinueDebugging();
                break;
            case BreakpointResult.Cancel:
                await ActionDebugHandler!.StopAction();
                break;
            case BreakpointResult.ToNextStep:
                await ActionDebugHandler!.NextStep();
                break;
            case BreakpointResult.StepInto:
                await ActionDebugHandler!.StepInto();
                break;
            case BreakpointResult.StepOut:
                await ActionDebugHandler!.StepOut();
                break;
            case BreakpointResult.MoveToNextAction:
                await ActionDebugHandler!.NextAction();
                break;
        }
    }
}
