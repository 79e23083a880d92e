/*
 * Drives GraphEditorComponent over actions loaded from the sample solution. It finds nodes by
 * ActionId and checks both the action objects and the JS interop calls the graph makes for lines
 * and positions. AddFromPalette repeats drag and drop in two steps. Dragstart on a palette item
 * puts a new action into NodeGraphEditorState.DraggedItem, which is read before the drop on the
 * frame places it at the event's coordinates. Linking uses the same two events, from a node's
 * handler bar onto another node. PickFromContextMenu opens the menu whose Target is the node ID
 * with a leading #, then clicks an item.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Services;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The graph editor as GraphEditorPage renders it.</summary>
public class GraphEditorTests : EditorTestBase
{
    private IAction LoadAction(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == name);

    private IRenderedComponent<GraphEditorComponent> OpenGraph(IAction action) =>
        RenderInSolution<GraphEditorComponent>(p => p.Add(x => x.Action, action));

    /// <summary>
    /// An attribute selector is used instead of #id, so the lookup works even when an ID does not
    /// form a valid CSS identifier, such as one starting with a digit.
    /// </summary>
    private static IElement Node(IRenderedComponent<GraphEditorComponent> graph, IAction action) =>
        graph.Find($".graph-node[id='{action.ActionId}']");

    /// <summary>Drags a palette item onto the canvas, as the browser's drag and drop does.</summary>
    private static IAction AddFromPalette(IRenderedComponent<GraphEditorComponent> graph, string cssClass)
    {
        graph.Find($".new-action-item.{cssClass}").TriggerEvent("ondragstart", new DragEventArgs());
        var state = graph.Instance.NodeGraphEditorState;
        // Read between dragstart and drop; this is the action the drop adds to the graph.
        var added = (IAction)state.DraggedItem;
        // ClientX and ClientY become the node's left and top, so 640 and 300 show up as left:640px
        // and top:300px.
        graph.Find(".graph-main-frame").TriggerEvent("ondrop", new DragEventArgs { ClientX = 640, ClientY = 300 });
        return added;
    }

    private void PickFromContextMenu(IRenderedComponent<GraphEditorComponent> graph, IAction action, string itemId)
    {
        var menu = graph.FindComponents<SfContextMenu<MenuItem>>().Single(m => m.Instance.Target == "#" + action.ActionId);
        // OpenAsync runs through InvokeAsync so that it executes on the renderer's dispatcher.
        menu.InvokeAsync(() => menu.Instance.OpenAsync(10, 10));
        graph.Find($"ul.e-contextmenu li[id='{itemId}']").Click();
    }

    [Fact]
    public void Graph_editor_adds_a_step_from_the_palette_links_unlinks_and_deletes_it()
    {
        var greet = LoadAction("GreetCustomer");
        var last = greet.GetChildrenOfType<IAction>().Single(a => a.Name == "ShowGreeting");
        var graph = OpenGraph(greet);
        // GreetCustomer renders as five nodes in the sample data. The palette step makes six and
        // gets the default name newToast.
        Assert.Equal(5, graph.FindAll(".graph-node").Count);

        var toast = AddFromPalette(graph, "ToastAction");
        Assert.Equal(6, graph.FindAll(".graph-node").Count);
        Assert.Equal("newToast", toast.Name);
        Assert.Contains("top:300px; left:640px", Node(graph, toast).GetAttribute("style"));

        // Link: drag the new step's input anchor onto the last step of the chain.
        Node(graph, toast).QuerySelector(".handler-bar.input").TriggerEvent("ondragstart", new DragEventArgs());
        // Dropping the new step's input anchor onto ShowGreeting makes it ShowGreeting's next
        // Action. The graph then asks JS to draw a line from ShowGreeting to the step's Input
        // anchor.
        Node(graph, last).TriggerEvent("ondrop", new DragEventArgs());
        Assert.Same(toast, last.Action);
        Assert.Equal(new object[] { last.ActionId, toast.ActionId, "Input" }, JSInterop.Invocations["DrawLine"].Last().Arguments);

        // Unlink with the new step's "D" button.
        Node(graph, toast).QuerySelector(".remove-relation.input button").Click();
        // Unlinking clears ShowGreeting's next action and gives the step back its input anchor for
        // a new link.
        Assert.Null(last.Action);
        Assert.NotNull(Node(graph, toast).QuerySelector(".handler-bar.input"));

        // Delete: nothing uses its variables, so it goes at once.
        PickFromContextMenu(graph, toast, "Delete");
        // The deleted node stays in the markup, hidden with visibility: collapse.
        Assert.Contains("visibility: collapse", Node(graph, toast).GetAttribute("style"));
    }

    [Fact]
    public void While_linking_a_steps_exit_the_steps_above_it_in_its_chain_offer_no_input()
    {
        var graph = OpenGraph(LoadAction("GreetCustomer"));
        var upper = AddFromPalette(graph, "ToastAction");
        var lower = AddFromPalette(graph, "ToastAction");
        var other = AddFromPalette(graph, "ToastAction");
        Node(graph, lower).QuerySelector(".handler-bar.input").TriggerEvent("ondragstart", new DragEventArgs());
        Node(graph, upper).TriggerEvent("ondrop", new DragEventArgs());
        // upper now leads to lower. While lower's exit is dragged, upper offers no input, since
        // linking it would close a loop; an unrelated step still offers one.
        Assert.Same(lower, upper.Action);

        Node(graph, lower).QuerySelector(".handler-bar.output").TriggerEvent("ondragstart", new DragEventArgs());

        Assert.Null(Node(graph, upper).QuerySelector(".handler-bar.input"));
        Assert.NotNull(Node(graph, other).QuerySelector(".handler-bar.input"));
    }

    [Fact]
    public void Deleting_a_step_whose_variable_is_used_is_refused_with_its_uses()
    {
        var greet = LoadAction("GreetCustomer");
        var setGreeting = greet.GetChildrenOfType<IAction>().Single(a => a.Name == "SetGreeting");
        var graph = OpenGraph(greet);

        // SetGreeting's variable is used by HasGreeting, so Delete opens a confirmation naming
        // that use. The step stays unmarked and still linked.
        PickFromContextMenu(graph, setGreeting, "Delete");

        var dialog = graph.Find(".e-dialog");
        Assert.Contains("Delete Confirmation", dialog.TextContent);
        // Newlines and doubled spaces are collapsed so the check does not depend on how the dialog
        // markup wraps its text.
        Assert.Contains("Use in HasGreeting Action", dialog.TextContent.Replace("\n", " ").Replace("  ", " "));
        Assert.False(((INodeGraph)setGreeting).MarkAsDelete);
        Assert.NotNull(setGreeting.Action);
    }

    [Fact]
    public void Moving_a_node_reads_its_place_back_from_the_browser()
    {
        var greet = LoadAction("GreetCustomer");
        var graph = OpenGraph(greet);
        // The setup answers only for the main node's ID; on mouseup the graph reads this position
        // back and stores it in the node.
        JSInterop.Setup<GraphPosition>("getElementPosition", greet.ActionId)
            .SetResult(new GraphPosition { Position = "absolute", Top = "420px", Left = "615px" });

        Node(graph, greet).TriggerEvent("onmouseup", new MouseEventArgs());

        Assert.Equal("615px", ((INodeGraph)greet).Position.Left);
        Assert.Contains("top:420px; left:615px", Node(graph, greet).GetAttribute("style"));
    }

    [Fact]
    public void Hovering_a_return_glows_its_method_and_highlights_the_lines_between()
    {
        var method = LoadAction("CalculateDiscount");
        var compute = method.Action;
        var ret = compute.Action;
        var graph = OpenGraph(method);

        // Hovering the return glows only the method at the head of the chain, not the step
        // between. Lines are highlighted from the return upward: compute to ret first, then method
        // to compute.
        Node(graph, ret).TriggerEvent("onmouseover", new MouseEventArgs());
        Assert.Contains("isGlowing", Node(graph, method).ClassName);
        Assert.DoesNotContain("isGlowing", Node(graph, compute).ClassName);
        var highlighted = JSInterop.Invocations["highLightLine"].Select(i => string.Join(">", i.Arguments)).ToList();
        Assert.Equal(new[] { $"{compute.ActionId}>{ret.ActionId}", $"{method.ActionId}>{compute.ActionId}" }, highlighted);

        // Leaving undoes both: the glow is removed and deHighlight is called.
        Node(graph, ret).TriggerEvent("onmouseleave", new MouseEventArgs());
        Assert.DoesNotContain("isGlowing", Node(graph, method).ClassName);
        JSInterop.VerifyInvoke("deHighlight");
    }

    [Fact]
    public void Reset_layout_after_confirming_puts_the_main_action_back_at_200_200()
    {
        var greet = LoadAction("GreetCustomer");
        var provider = Render<SfDialogProvider>();
        var graph = OpenGraph(greet);
        ((INodeGraph)greet).Position = new GraphPosition { Position = "absolute", Top = "10px", Left = "900px" };

        // The main node was moved far away first so the reset is visible. The confirmation renders
        // in the separate provider, so its Reset button is searched there.
        graph.FindAll("button").Single(b => b.TextContent == "reset layout").Click();
        provider.FindAll(".e-dialog button").Single(b => b.TextContent.Trim() == "Reset").Click();

        // WaitForAssertion retries until the node shows the reset place.
        graph.WaitForAssertion(() => Assert.Contains("top:200px; left:200px", Node(graph, greet).GetAttribute("style")));
    }
}
