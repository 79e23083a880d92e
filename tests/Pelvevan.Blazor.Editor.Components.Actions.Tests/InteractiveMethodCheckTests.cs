/*
 * Checks the handler that decides whether a method may be made non-interactive, both through the
 * method editor's warning button and by calling ValidateMethodHasInteractiveActions directly. Each
 * test builds MethodActions in code and appends them to the saved configuration with SaveMethods,
 * so callers can resolve method IDs. Results are read from the handler's log and scanned lists, or
 * from the editor's dialog and flag.
 */
using Pelvevan.Blazor.Editor.Components.Actions.MethodActions;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// The interactive-method check (IActionsValidationHandler) behind the method editor's
/// "UnInteractive" button.
/// </summary>
public class InteractiveMethodCheckTests : EditorTestBase
{
    [Fact]
    public void UnInteractive_is_refused_while_the_method_or_a_method_it_calls_has_interactive_steps()
    {
        var askUser = Method("AskUser", true, new ToastAction { Name = "ShowWelcome" });
        var outer = Method("Outer", true, Caller(askUser.ActionId));
        SaveMethods(askUser, outer);
        var editor = RenderInSolution<MethodActionEditComponent>(p => p.Add(c => c.MethodAction, outer));

        // The warning button tries to make Outer non-interactive. Outer calls AskUser, which is
        // interactive and holds a toast, so both are listed and Outer keeps its flag.
        editor.Find("button.btn-warning").Click();

        var dialog = editor.Find(".validation-content").TextContent;
        Assert.Contains("(Method Action) AskUser is Interactive method action", dialog);
        Assert.Contains("(Toast) ShowWelcome is Interactive item in AskUser", dialog);
        Assert.True(outer.IsUserInteractive);
    }

    [Fact]
    public void UnInteractive_clears_the_flag_when_nothing_interactive_is_reached()
    {
        var quiet = Method("Quiet", false, new SetVariableAction { Name = "Compute" });
        var outer = Method("Outer", true, Caller(quiet.ActionId));
        SaveMethods(quiet, outer);
        var editor = RenderInSolution<MethodActionEditComponent>(p => p.Add(c => c.MethodAction, outer));

        editor.Find("button.btn-warning").Click();

        Assert.False(outer.IsUserInteractive);
        // Once the flag is cleared, the primary button offers to make the method interactive
        // again.
        Assert.Contains("Interactive", editor.Find("button.btn-primary").TextContent);
    }

    [Fact]
    public void Called_methods_are_walked_once_each_through_cycles_and_unresolvable_callers_are_skipped()
    {
        var first = Method("First", false);
        var second = Method("Second", true);
        var third = Method("Third", true, new AlertAction { Name = "Warn" });
        // This builds the chains First → Second → Third → Second → First, which form cycles. A
        // caller with an empty ID and one with an unknown ID sit in First's chain and must be
        // passed over.
        first.Action = Caller(second.ActionId);
        first.Action.Action = Caller("");
        first.Action.Action.Action = Caller("no-such-method");
        second.Action = Caller(third.ActionId);
        second.Action.Action = Caller(first.ActionId);
        third.Action.Action = Caller(second.ActionId);
        SaveMethods(first, second, third);

        var log = new List<HasInterActiveActionsLog>();
        var scanned = new List<string>();
        GetService<IActionsValidationHandler>().ValidateMethodHasInteractiveActions(Solution, first, ref log, ref scanned);

        // The log pairs each interactive step or interactive called method reached with its
        // parent. First is not interactive, so it never appears as an entry. The scanned list
        // holds each method ID once, in the order first visited, which shows the cycles are not
        // walked again.
        Assert.Equal(new[] { "Second in First", "Third in Second", "Warn in Third", "Second in Third" },
            log.Select(entry => entry.Action.Name + " in " + entry.ParentAction.Name));
        Assert.Equal(new[] { first.ActionId, second.ActionId, third.ActionId }, scanned);
    }

    private static MethodAction Method(string name, bool interactive, IAction firstStep = null) =>
        new() { Name = name, IsUserInteractive = interactive, Published = true, Action = firstStep };

    private static MethodCallerAction Caller(string methodId) => new() { Name = "Call", MethodId = methodId };

    /// <summary>
    /// Appends to the saved configuration so the handler can look up called methods by ID through
    /// the solution.
    /// </summary>
    private void SaveMethods(params MethodAction[] methods)
    {
        var solutionService = GetService<ISolutionService>();
        var configurations = solutionService.GetSolutionConfigurations(Solution);
        configurations.Actions.AddRange(methods);
        solutionService.SaveSolutionConfigurations(Solution, configurations);
    }
}
