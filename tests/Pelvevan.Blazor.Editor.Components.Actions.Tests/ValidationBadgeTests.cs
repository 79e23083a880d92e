/*
 * Checks the status badge on graph cards and the validation dialog it opens. Each test opens
 * GreetCustomer, whose cards carry no badge, and drops a new toast step onto the canvas through
 * drag events. The badge is then read from that step's card. An empty toast message gives a red
 * error badge. A message naming a variable that does not reach the step gives only a yellow
 * warning badge. After a message is changed, the tests call InvokeRevalidation on the editor state
 * before reading the badge again.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The validation badges on the graph's cards and the popup they open.</summary>
public class ValidationBadgeTests : EditorTestBase
{
    private IRenderedComponent<GraphEditorComponent> OpenGreetCustomer() =>
        RenderInSolution<GraphEditorComponent>(p => p.Add(x => x.Action,
            GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == "GreetCustomer")));

    /// <summary>
    /// Drag start on the toast item puts a new ToastAction into the editor state's DraggedItem. The
    /// step is read there before the drop at 600,300 adds it to the graph.
    /// </summary>
    private static ToastAction AddToast(IRenderedComponent<GraphEditorComponent> graph)
    {
        graph.Find(".new-action-item.ToastAction").TriggerEvent("ondragstart", new DragEventArgs());
        var toast = (ToastAction)graph.Instance.NodeGraphEditorState.DraggedItem;
        graph.Find(".graph-main-frame").TriggerEvent("ondrop", new DragEventArgs { ClientX = 600, ClientY = 300 });
        return toast;
    }

    /// <summary>
    /// Cards carry their step's ActionId as element id.
    /// </summary>
    private static IElement Card(IRenderedComponent<GraphEditorComponent> graph, IAction action) =>
        graph.Find($".graph-node[id='{action.ActionId}']");

    [Fact]
    public void A_step_with_an_error_shows_a_red_badge_that_opens_its_validation_result()
    {
        var graph = OpenGreetCustomer();
        Assert.Empty(graph.FindAll(".status-icon"));

        var toast = AddToast(graph);

        var badge = Card(graph, toast).QuerySelector(".status-icon");
        Assert.Contains("text-danger", badge.QuerySelector("i").ClassName);
        badge.Click();
        var dialog = graph.WaitForElement(".validation_dialog");
        Assert.Contains("Errors", dialog.TextContent);
        // Each entry names the step's type in brackets, then its name. newToast is the name the
        // dropped step gets.
        Assert.Contains("(ToastAction) newToast :", dialog.TextContent);
        Assert.Contains("No message is given.", dialog.TextContent);

        graph.FindAll(".validation_dialog button").Single(b => b.TextContent == "Ok").Click();
        Assert.Empty(graph.FindAll(".validation_dialog"));
    }

    [Fact]
    public void A_warning_alone_shows_only_the_yellow_badge_and_lists_under_warnings()
    {
        var graph = OpenGreetCustomer();
        var toast = AddToast(graph);
        toast.Message.Value = "Hello $$Parameter:Nowhere$$";
        // Revalidation runs on the renderer's dispatcher through InvokeAsync before the card is
        // read again.
        graph.InvokeAsync(() => graph.Instance.NodeGraphEditorState.InvokeRevalidation());

        var icons = Card(graph, toast).QuerySelectorAll(".status-icon i");
        Assert.Single(icons);
        Assert.Contains("text-warning", icons[0].ClassName);
        Card(graph, toast).QuerySelector(".status-icon").Click();
        var dialog = graph.WaitForElement(".validation_dialog");
        Assert.Contains("Warnings", dialog.TextContent);
        Assert.DoesNotContain("Errors", dialog.TextContent);
        Assert.Contains("The variable 'Parameter:Nowhere' does not reach this action.", dialog.TextContent);
    }

    [Fact]
    public void Revalidation_clears_the_badge_once_the_step_is_mended()
    {
        var graph = OpenGreetCustomer();
        var toast = AddToast(graph);
        Assert.NotNull(Card(graph, toast).QuerySelector(".status-icon"));

        toast.Message.Value = "Hello";
        graph.InvokeAsync(() => graph.Instance.NodeGraphEditorState.InvokeRevalidation());

        // Once the message is valid, the card has no status icon at all.
        Assert.Null(Card(graph, toast).QuerySelector(".status-icon"));
    }
}
