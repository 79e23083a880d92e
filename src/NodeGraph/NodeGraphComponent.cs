/*
 * Renders one node of an action graph editor as a positioned div with drag anchors for its input
 * and up to three outputs, unlink buttons, a GraphActionEditor for the node and an
 * ActionContextMenu. In OnInitialized the component subscribes to events of the cascaded
 * NodeGraphEditState and ActionDebugHandler. Each handler either flips a local flag or sets the
 * node's IsGlowing, then asks for a re-render; Dispose removes the same handlers. During a drag,
 * the edit state records the dragged node and anchor, and its OnDrag and OnDrop events toggle
 * dragMode on every node. Each node then hides anchors and shows a no-drop overlay through the
 * Show*Anchor/Exit checks and IsDroppable. After rendering, JS interop sets up dragging and draws
 * connector lines, and hovering highlights the lines between this node and glowing nodes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Pelvevan.Blazor.Core;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Extensions;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Models.PelvevanModels;
using static System.Linq.Enumerable;

namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
/// <summary>
/// NodeGraph and both cascaded values must be set before OnInitialized runs, because the handlers
/// and the render code dereference them without null checks.
/// </summary>
public class NodeGraphComponent : PelvevanSolutionComponentBase, IDisposable
{
    /// <summary>
    /// The node shown by this component. Its Id becomes the div's id and is the key passed to every
    /// JS interop call.
    /// </summary>
    [Parameter]
    public INodeGraph NodeGraph { get; set; }


    /// <summary>
    /// Edit state shared by all nodes. It holds the dragged item and drag mode, the GlowingNodes
    /// and Nodes lists, and the events this component subscribes to.
    /// </summary>
    [CascadingParameter(Name = "NodeGraphEditorState")]
    public NodeGraphEditState NodeGraphEditorState { get; set; }

    /// <summary>
    /// When DebugMode is true, every anchor and unlink button is left out of the render. Its
    /// breakpoint events set and clear isDebugging.
    /// </summary>
    [CascadingParameter(Name = "ActionDebugHandler")]
    public ActionDebugHandler ActionDebugHandler { get; set; }


    /// <summary>
    /// Replaced on every breakpoint hit, before the action id is compared. Dispose cancels it if
    /// cancellation was not already requested.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;

    [Inject]
    private IJSRuntime jsRunTime { get; set; }

    /// <summary>
    /// True from a breakpoint hit on this node's action until the matching continue. While true,
    /// the outer div gets the "isDebugging" class.
    /// </summary>
    private bool isDebugging;

    /// <summary>
    /// True between the edit state's OnDrag and OnDrop events. While true and IsDroppable returns
    /// false, the no-drop overlay is rendered.
    /// </summary>
    private bool dragMode;


    // Handlers
    private Action onDragHandler;

    /// <summary>
    /// Each subscribed lambda is kept in a field so that Dispose can remove the exact same delegate
    /// instance. An inline lambda could not be unsubscribed.
    /// </summary>
    private Action onDropHandler;

    private Action<string> onGlowHandler;

    private Action onGlowOffHandler;

    private Action onMainActionHoverHandler;

    private Action<string> onLoopActionEnterHandler;

    private Action<string> onBreakOrContinueEnterHandler;

    private Action<string> onDataSourceEnterHandler;

    /// <summary>
    /// Assigned by whichever of the GetEntityListAction, GetLookupAction or LoadFileAction checks
    /// matches the node.
    /// </summary>
    private Action<string> onDataFeederEnterHandler;

    private Action<string> onDownloadActionEnterHandler;

    /// <summary>
    /// Receives the hit action, the breakpoint position and the token source of the paused run.
    /// </summary>
    private Action<IAction, BreakpointPosition, CancellationTokenSource> onBreakpointHitHandler;

    private Action<IAction> onBreakpointContinueHandler;

    /// <summary>
    /// Builds the render tree by hand. Sequence numbers are constant literals, and each conditional
    /// block has its own range, so Blazor's diff can match frames across renders. Layout: an outer
    /// div holds the inner-container and the optional no-drop overlay, and the context menu is
    /// rendered after the outer div.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Example: with isDebugging true and IsGlowing false, the class is "graph-node isDebugging
        // ".
        builder.AddAttribute(1, "class", "graph-node " + (isDebugging ? "isDebugging" : "") + " " + (NodeGraph.IsGlowing ? "isGlowing" : ""));
        builder.AddAttribute(2, "id", NodeGraph.Id);
        // MarkAsDelete collapses the element's visibility but keeps it in the DOM. The position
        // values are concatenated as they are, so with Position "absolute", Top "40px" and Left
        // "120px" the style is " position:absolute; top:40px; left:120px;".
        builder.AddAttribute(3, "style", " " + (NodeGraph.MarkAsDelete ? "visibility: collapse;" : "") + " position:" + NodeGraph.Position.Position + "; top:" + NodeGraph.Position?.Top + "; left:" + NodeGraph.Position.Left + ";");
        // A string value on an event attribute is emitted as inline JavaScript. Calling
        // preventDefault on dragover is what makes an element a valid HTML5 drop target.
        builder.AddAttribute(4, "ondragover", "event.preventDefault()");
        // Inline script that keeps mousedown from bubbling up to ancestor elements.
        builder.AddAttribute(5, "onmousedown", "event.stopPropagation()");
        builder.AddEventStopPropagationAttribute(6, "ondragover", true);
        builder.AddAttribute(7, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, OnDragEnter));
        builder.AddAttribute(8, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, OnDragLeave));
        // On mouseup, GetPosition reads the element's position back from the DOM after it may have
        // been moved.
        builder.AddAttribute(9, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, GetPosition));
        // Blocks the browser's default handling of a drop on this element.
        builder.AddEventPreventDefaultAttribute(10, "ondrop", true);
        // dragend fires on the element where a drag began, whether or not the drag ended in a
        // drop.
        builder.AddAttribute(11, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditorState.DragCanceled()));
        builder.AddEventStopPropagationAttribute(12, "ondrop", true);
        builder.AddAttribute(13, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, OnDrop));
        builder.AddAttribute(14, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, MouseOver));
        builder.AddAttribute(15, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, MouseLeave));

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "inner-container");

        // The input anchor is left out in debug mode and whenever ShowInputAnchor returns false.
        if (ShowInputAnchor() && !ActionDebugHandler.DebugMode)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "handler-bar no-drag input " + (NodeGraph.Parent == null ? "draggable" : ""));
            builder.AddEventStopPropagationAttribute(20, "ondrag", true);
            // Starting a drag from the input anchor registers this node with
            // NodeGraphDragMode.Input in the edit state.
            builder.AddAttribute(21, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditorState.StartDragging(NodeGraph, NodeGraphDragMode.Input)));
            builder.AddAttribute(22, "draggable", "true");
            builder.CloseElement();
        }

        // A button that unlinks this node from its parent. It appears only when a parent exists.
        if (NodeGraph.Parent != null && !ActionDebugHandler.DebugMode)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "remove-relation no-drag input");
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "btn btn-sm");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveParent));
            builder.AddMarkupContent(28, "\n                    D\n                ");
            builder.CloseElement();
            builder.CloseElement();
        }

        // The node itself is the editor's ActionGraph parameter.
        builder.OpenComponent<GraphActionEditor>(29);
        builder.AddComponentParameter(30, "ActionGraph", NodeGraph);
        builder.CloseComponent();

        if (ShowOutputAnchor() && !ActionDebugHandler.DebugMode)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "handler-bar no-drag output " + (NodeGraph.ChildGraph == null ? "draggable" : ""));
            builder.AddAttribute(33, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditorState.StartDragging(NodeGraph, NodeGraphDragMode.Output)));
            builder.AddAttribute(34, "draggable", "true");
            builder.AddEventStopPropagationAttribute(35, "ondrag", true);
            builder.CloseElement();
        }

        // The exit labels have no DebugMode check, so they stay visible while debugging. The
        // "true" and "false" classes position the first and second label.
        if (NodeGraph is IDoubleExitAction labelAction)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "floating-label no-drag output true");
            builder.AddContent(38, labelAction.FirstActionLabel);
            builder.CloseElement();
            builder.AddMarkupContent(39, "\n            ");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "floating-label no-drag output false");
            builder.AddContent(42, labelAction.SecondActionLabel);
            builder.CloseElement();
        }

        // Unlinks the main child through the edit state.
        if (NodeGraph.ChildGraph != null && !ActionDebugHandler.DebugMode)
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "remove-relation no-drag output");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "btn btn-sm");
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveChild(NodeGraph.ChildGraph)));
            builder.AddMarkupContent(48, "\n                    D\n                ");
            builder.CloseElement();
            builder.CloseElement();
        }

        // A third exit is only considered for nodes that are also IDoubleExitAction, because the
        // ITripleExitAction check sits inside this block.
        if (NodeGraph is IDoubleExitAction doubleExitAction)
        {
            ITripleExitAction thirdChild = null;
            if (NodeGraph is ITripleExitAction tripleExitAction)
            {
                thirdChild = tripleExitAction;
            }

            if (ShowSecondExit() && !ActionDebugHandler.DebugMode)
            {
                builder.OpenElement(49, "div");
                // Example: a triple-exit node with an empty second slot gets "handler-bar no-drag
                // output second-child false draggable".
                builder.AddAttribute(50, "class", "handler-bar no-drag output " + (thirdChild != null ? "second-child" : "") + " false " + (doubleExitAction.SecondAction == null ? "draggable" : ""));
                // Dragging from this anchor registers the node with OutputSecond, which
                // IsDroppable groups with the other output modes.
                builder.AddAttribute(51, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditorState.StartDragging(NodeGraph, NodeGraphDragMode.OutputSecond)));
                builder.AddAttribute(52, "draggable", "true");
                builder.AddEventStopPropagationAttribute(53, "ondrag", true);
                builder.CloseElement();
            }

            if (doubleExitAction.SecondAction != null && !ActionDebugHandler.DebugMode)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "remove-relation no-drag output false");
                builder.OpenElement(56, "button");
                builder.AddAttribute(57, "class", "btn btn-sm");
                // The second action is cast to INodeGraph so the edit state can unlink it like a
                // main child.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveChild(doubleExitAction.SecondAction as INodeGraph)));
                builder.AddMarkupContent(59, "\n                        D\n                    ");
                builder.CloseElement();
                builder.CloseElement();
            }

            if (thirdChild != null)
            {
                if (ShowThirdExit() && !ActionDebugHandler.DebugMode)
                {
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "handler-bar no-drag output " + (thirdChild != null ? "third-child" : "") + " false " + (thirdChild.ThirdAction == null ? "draggable" : ""));
                    // Dragging from this anchor registers the node with OutputThird.
                    builder.AddAttribute(62, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => NodeGraphEditorState.StartDragging(NodeGraph, NodeGraphDragMode.OutputThird)));
                    builder.AddAttribute(63, "draggable", "true");
                    builder.AddEventStopPropagationAttribute(64, "ondrag", true);
                    builder.CloseElement();
                }

                if (thirdChild.ThirdAction != null && !ActionDebugHandler.DebugMode)
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "remove-relation no-drag output false");
                    builder.OpenElement(67, "button");
                    builder.AddAttribute(68, "class", "btn btn-sm");
                    // Unlinks the third action through the same RemoveChild path as the other
                    // exits.
                    builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveChild(thirdChild.ThirdAction as INodeGraph)));
                    builder.AddMarkupContent(70, "\n                            D\n                        ");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        // Closes inner-container. The overlay below is a sibling of it inside the outer div.
        builder.CloseElement();

        // The overlay appears only while a drag is in progress and this node cannot accept the
        // current drop.
        if (dragMode && !IsDroppable())
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "no-drop-zone");
            builder.AddEventStopPropagationAttribute(73, "ondragover", true);
            // Stopping dragover at the overlay keeps the event from reaching the outer div's
            // inline preventDefault, so the browser does not treat the covered area as a drop
            // target.
            builder.AddAttribute(74, "ondragover", "event.stopPropagation()");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(75, "\n");

        // The context menu receives the same node.
        builder.OpenComponent<ActionContextMenu>(76);
        builder.AddComponentParameter(77, "NodeGraph", NodeGraph);
        builder.CloseComponent();
    }

    /// <summary>
    /// Subscribes this node to the shared events. The type-specific subscriptions are made only
    /// when the node's runtime type matches. Handlers call InvokeAsync(StateHasChanged) so that a
    /// re-render raised from outside this component runs on the renderer's dispatcher.
    /// </summary>
    protected override void OnInitialized()
    {
        // Every node enters drag mode when any drag starts, so each one re-evaluates its anchors
        // and overlay.
        onDragHandler = () =>
        {
            dragMode = true;
            InvokeAsync(StateHasChanged);
        };
        NodeGraphEditorState.OnDrag += onDragHandler;

        onDropHandler = () =>
        {
            dragMode = false;
            InvokeAsync(StateHasChanged);
        };
        NodeGraphEditorState.OnDrop += onDropHandler;

        // Matches on either the action id or the graph id. NodeGraph must also be an IAction, or
        // the direct cast throws. The Contains check keeps GlowingNodes free of duplicates.
        onGlowHandler = (id) =>
        {
            if (((IAction)NodeGraph).ActionId == id || NodeGraph.Id == id)
            {
                NodeGraph.IsGlowing = true;
                if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                {
                    NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                }
                InvokeAsync(StateHasChanged);
            }
        };
        NodeGraphEditorState.OnGlow += onGlowHandler;

        // Clears the glow on every node but leaves GlowingNodes unchanged.
        onGlowOffHandler = () =>
        {
            NodeGraph.IsGlowing = false;
            InvokeAsync(StateHasChanged);
        };
        NodeGraphEditorState.OnGlowOff += onGlowOffHandler;


        // Return actions glow on any main-action hover, with no id check.
        if(NodeGraph is ReturnAction ra)
        {
            onMainActionHoverHandler = () =>
            {
                NodeGraph.IsGlowing = true;
                if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                {
                    NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                }
                InvokeAsync(StateHasChanged);
            };
            NodeGraphEditorState.OnMainActionHover += onMainActionHoverHandler;
        }

        // A loop-dependent node glows when the entered loop's id equals its LoopTarget.
        if (NodeGraph is ILoopDependable ld)
        {
            onLoopActionEnterHandler = (loopId) =>
            {
                if (ld.LoopTarget == loopId)
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnLoopActionEnter += onLoopActionEnterHandler;
        }

        // A loop glows both when a break or continue targeting its ActionId is entered and when a
        // data source whose id equals its LoopTarget is entered.
        if (NodeGraph is LoopAction la)
        {
            onBreakOrContinueEnterHandler = (loopTarget) =>
            {
                if (loopTarget == la.ActionId)
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnBreakOrContinueEnter += onBreakOrContinueEnterHandler;

            onDataSourceEnterHandler = (Id) =>
            {
                if (la.LoopTarget == Id)
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDataSourceEnter += onDataSourceEnterHandler;
        }

        // Data feeders glow when the id passed with OnDataFeederEnter matches the ID of any of
        // their outgoing or cascaded outgoing variable metas.
        if (NodeGraph is GetEntityListAction gEntityListAction)
        {
            onDataFeederEnterHandler = (sourceId) =>
            {
                if (gEntityListAction.OutgoingVariablesMeta.Any(x => x.ID == sourceId) || gEntityListAction.OutgoingCascadedVariablesMeta.Any(x => x.ID == sourceId))
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDataFeederEnter += onDataFeederEnterHandler;
        }

        if(NodeGraph is GetLookupAction getLookupAction)
        {
            onDataFeederEnterHandler = (sourceId) =>
            {
                if (getLookupAction.OutgoingVariablesMeta.Any(x => x.ID == sourceId) || getLookupAction.OutgoingCascadedVariablesMeta.Any(x => x.ID == sourceId))
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDataFeederEnter += onDataFeederEnterHandler;
        }

        if(NodeGraph is LoadFileAction loadFileAction)
        {
            onDataFeederEnterHandler = (sourceId) =>
            {
                if (loadFileAction.OutgoingVariablesMeta.Any(x => x.ID == sourceId) || loadFileAction.OutgoingCascadedVariablesMeta.Any(x => x.ID == sourceId))
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDataFeederEnter += onDataFeederEnterHandler;
        }

        // Matched by variable Name rather than ID, against the file name passed with the event.
        if (NodeGraph is GetEntityAction getEntityAction)
        {
            onDownloadActionEnterHandler = (fileName) =>
            {
                if (getEntityAction.OutgoingCascadedVariablesMeta.Any(meta => meta.Name == fileName) || getEntityAction.OutgoingVariablesMeta.Any(meta => meta.Name == fileName))
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDowloadActionEnter += onDownloadActionEnterHandler;
        }

        if(NodeGraph is DownloadAction downloadAction)
        {
            onDataSourceEnterHandler = (sourceName) =>
            {
                // Only a variable FileData value is compared with the source name. Other
                // parameter types never glow here.
                if(downloadAction.FileData.ParameterType == PelvevanParameterType.Variable && downloadAction.FileData.Value == sourceName)
                {
                    NodeGraph.IsGlowing = true;
                    if (!NodeGraphEditorState.GlowingNodes.Contains(NodeGraph))
                    {
                        NodeGraphEditorState.GlowingNodes.Add(NodeGraph);
                    }
                    InvokeAsync(StateHasChanged);
                }
            };
            NodeGraphEditorState.OnDataSourceEnter += onDataSourceEnterHandler;
        }

        // Null when the node is not an IAction. Both breakpoint handlers dereference it.
        var action = NodeGraph as IAction;

        // The token source is stored before the id check, so it ends up holding the source from
        // the latest hit on any action.
        onBreakpointHitHandler = (a, BreakpointPosition, ct) =>
        {
            cancellationTokenSource = ct;
            if (action.ActionId == a.ActionId)
            {
                isDebugging = true;
                InvokeAsync(StateHasChanged);
            }
        };
        ActionDebugHandler.OnBreakpointHit += onBreakpointHitHandler;

        onBreakpointContinueHandler = (a) =>
        {
            if (action.ActionId == a.ActionId)
            {
                isDebugging = false;
                InvokeAsync(StateHasChanged);
            }
        };
        ActionDebugHandler.OnBreakpointContinue += onBreakpointContinueHandler;
    }

    /// <summary>
    /// Runs on the first render and whenever the node has been flagged for redraw. DrawLine clears
    /// the flag, so later renders skip the JS calls. The interop calls are started but not awaited.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (NodeGraph.NeedsLineDrawing || firstRender)
        {
            jsRunTime.InvokeVoidAsync("InitDrag", this.NodeGraph.Id);
            DrawLine();
        }
    }
    /// <summary>
    /// Draws only the lines from this node to its children, with "OutputSecond" and "OutputThird"
    /// naming the anchor for the extra exits. The line into this node is drawn by its parent's
    /// DrawLine.
    /// </summary>
    private void DrawLine()
    {
        if (NodeGraph.ChildGraph != null)
        {
            jsRunTime.InvokeVoidAsync("DrawLine", this.NodeGraph.Id, this.NodeGraph.ChildGraph.Id);
        }
        if (NodeGraph is IDoubleExitAction dExitAction)
        {
            if(dExitAction.SecondAction != null)
            {
                var secondNode = dExitAction.SecondAction as INodeGraph;
                jsRunTime.InvokeVoidAsync("DrawLine", this.NodeGraph.Id, secondNode.Id, "OutputSecond");
            }
        }
        // The pattern match also skips a null ThirdAction.
        if (NodeGraph is ITripleExitAction tExitAction && tExitAction.ThirdAction is INodeGraph thirdNode)
        {
            jsRunTime.InvokeVoidAsync("DrawLine", this.NodeGraph.Id, thirdNode.Id, "OutputThird");
        }
        this.NodeGraph.NeedsLineDrawing = false;
    }

    /// <summary>
    /// Notifies the edit state through InvokeContextMenuOpen, then stores the element's current
    /// position from getElementPosition in NodeGraph.Position. The style attribute then follows
    /// where the element was dragged.
    /// </summary>
    private async Task GetPosition()
    {
        NodeGraphEditorState.InvokeContextMenuOpen("");
        NodeGraph.Position = await jsRunTime.InvokeAsync<GraphPosition>("getElementPosition", this.NodeGraph.Id);
    }

    private void OnDragEnter()
    {
    }
    private void OnDragLeave()
    {
    }
    /// <summary>
    /// Hidden when the output is already linked or the node is an ending action. While another node
    /// is dragged, it is also hidden if that drag is from an Output anchor, or if either node is in
    /// the other's chain. Example: dragging node B's output hides A's output anchor, but dragging
    /// B's input leaves it visible unless A and B share a chain.
    /// </summary>
    private bool ShowOutputAnchor()
    {

        if(this.NodeGraph.ChildGraph != null || this.NodeGraph is IEndingAction)
        {
            return false;
        }
        if (NodeGraphEditorState.DraggedItem != null)
        {
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && NodeGraphEditorState.DragMode == NodeGraphDragMode.Output)
            {
                return false;
            }
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && (NodeGraph.IsChildInChain(NodeGraphEditorState.DraggedItem) || NodeGraphEditorState.DraggedItem.IsChildInChain(this.NodeGraph)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rules as ShowOutputAnchor, applied to the second slot. Only NodeGraphDragMode.Output
    /// hides it, not OutputSecond or OutputThird. It is called only inside the IDoubleExitAction
    /// branch, so the cast is non-null there.
    /// </summary>
    private bool ShowSecondExit()
    {
        var action = NodeGraph as IDoubleExitAction;
        if (action.SecondAction != null || this.NodeGraph is IEndingAction)
        {
            return false;
        }
        if (NodeGraphEditorState.DraggedItem != null)
        {
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && NodeGraphEditorState.DragMode == NodeGraphDragMode.Output)
            {
                return false;
            }
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && (NodeGraph.IsChildInChain(NodeGraphEditorState.DraggedItem) || NodeGraphEditorState.DraggedItem.IsChildInChain(this.NodeGraph)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rules, applied to the third slot. It is called only when the node is an
    /// ITripleExitAction.
    /// </summary>
    private bool ShowThirdExit()
    {
        var action = NodeGraph as ITripleExitAction;
        if (action.ThirdAction != null || this.NodeGraph is IEndingAction)
        {
            return false;
        }
        if (NodeGraphEditorState.DraggedItem != null)
        {
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && NodeGraphEditorState.DragMode == NodeGraphDragMode.Output)
            {
                return false;
            }
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && (NodeGraph.IsChildInChain(NodeGraphEditorState.DraggedItem) || NodeGraphEditorState.DraggedItem.IsChildInChain(this.NodeGraph)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// GlowingNodes is checked after MouseOverNode completes, so any node added during that call is
    /// included in the highlighting.
    /// </summary>
    private async Task MouseOver()
    {
        await NodeGraphEditorState.MouseOverNode(NodeGraph as IAction);
        if (NodeGraphEditorState.GlowingNodes.Count > 0)
        {
            CheckLineHighlited();
        }
    }
    /// <summary>
    /// After the edit state is told the pointer left, deHighlight is called in JS.
    /// </summary>
    private async Task MouseLeave()
    {
        await NodeGraphEditorState.MouseLeaveNode(NodeGraph as IAction);
        await jsRunTime.InvokeVoidAsync("deHighlight");
    }
    /// <summary>
    /// Starting actions and nodes that already have a parent have no input anchor. While another
    /// node's input is being dragged, this anchor is also hidden, and it is hidden when either node
    /// is in the other's chain.
    /// </summary>
    private bool ShowInputAnchor()
    {
        if (NodeGraph.Parent != null || NodeGraph is IStartingAction)
        {
            return false;
        }
        if (NodeGraphEditorState.DraggedItem != null)
        {
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && NodeGraphEditorState.DragMode == NodeGraphDragMode.Input)
            {
                return false;
            }
            if (NodeGraphEditorState.DraggedItem != this.NodeGraph && (this.NodeGraph.IsChildInChain(NodeGraphEditorState.DraggedItem) || NodeGraphEditorState.DraggedItem.IsChildInChain(this.NodeGraph)))
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Only called while dragMode is true, so DraggedItem is expected to be set. A node never
    /// accepts itself or a node in the same chain in either direction.
    /// </summary>
    private bool IsDroppable()
    {
        if (NodeGraphEditorState.DraggedItem == this.NodeGraph)
        {
            return false;
        }
        if (NodeGraph.IsChildInChain(NodeGraphEditorState.DraggedItem) || NodeGraphEditorState.DraggedItem.IsChildInChain(this.NodeGraph))
        {
            return false;
        }
        switch (NodeGraphEditorState.DragMode)
        {
            case NodeGraphDragMode.Input:
            case NodeGraphDragMode.NewItem:
                // For Input and NewItem drags, a node that has a child (or any NavigationAction)
                // accepts the drop only if it is a double-exit node with a free second slot.
                // Example: a plain node with a child returns false, while a double-exit node with
                // a child and an empty SecondAction returns true.
                if (NodeGraph.ChildGraph != null || this.NodeGraph is NavigationAction)
                {
                    if (NodeGraph is IDoubleExitAction ide)
                    {
                        if (ide.SecondAction != null)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                break;

            case NodeGraphDragMode.Output:
            case NodeGraphDragMode.OutputSecond:
            case NodeGraphDragMode.OutputThird:
                // For output drags, the target must have no parent and must not be a starting
                // action.
                if (NodeGraph.Parent != null || this.NodeGraph is IStartingAction)
                {
                    return false;
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// The unlinking itself is done by the edit state, with this node as the parent.
    /// </summary>
    private async Task RemoveChild(INodeGraph childNode)
    {
        await NodeGraphEditorState.RemoveChild(this.NodeGraph, childNode);
    }

    /// <summary>
    /// Only reachable from the button that is rendered when Parent is non-null.
    /// </summary>
    private async Task RemoveParent()
    {
        await NodeGraphEditorState.RemoveChild(this.NodeGraph.Parent, this.NodeGraph);
    }
    /// <summary>
    /// The drag event args are not read. The edit state already knows the dragged item and the drag
    /// mode.
    /// </summary>
    private async Task OnDrop(DragEventArgs args)
    {
        await NodeGraphEditorState.DroppedItem(NodeGraph);
    }

    /// <summary>
    /// For each glowing node, lines are highlighted up from this node when the glowing node is an
    /// ancestor (or this node itself). Otherwise, they are highlighted up from the glowing node
    /// when it is a descendant. Example: in the chain A→B→C, hovering C with A glowing highlights
    /// B–C and then A–B.
    /// </summary>
    private void CheckLineHighlited()
    {
        foreach (var glowNode in NodeGraphEditorState.GlowingNodes)
        {
            if (!(NodeGraph is IStartingAction) && IsParentGlowing(NodeGraph, glowNode))
            {
                HighlightLinesFromChild(NodeGraph, glowNode);
                continue;
            }

            if (!(NodeGraph is IEndingAction) && IsChildGlowing(NodeGraph, glowNode))
            {
                HighlightLinesFromChild(glowNode, NodeGraph);
                continue;
            }

        }
    }
    /// <summary>
    /// Walks up the Parent links until it finds glowNode or runs out of parents. A starting action
    /// ends the walk and matches only itself.
    /// </summary>
    private bool IsParentGlowing(INodeGraph nodeGraph, INodeGraph glowNode)
    {
        if (nodeGraph is IStartingAction)
        {
            return nodeGraph == glowNode;
        }
        if (nodeGraph == glowNode)
        {
            return true;
        }
        if (nodeGraph.Parent == null)
        {
            return false;
        }
        return IsParentGlowing(nodeGraph.Parent, glowNode);
    }

    /// <summary>
    /// Searches downward through ChildGraph and, for double-exit nodes, also through SecondAction.
    /// It returns true as soon as either branch reaches glowNode.
    /// </summary>
    private bool IsChildGlowing(INodeGraph nodeGraph, INodeGraph glowNode)
    {

        if (nodeGraph == glowNode)
        {
            return true;
        }

        if (nodeGraph is IDoubleExitAction ide)
        {
            var secondGlow = ide.SecondAction as INodeGraph;
            var childGlow = nodeGraph.ChildGraph != null && IsChildGlowing(nodeGraph.ChildGraph, glowNode);
            var secondGlowing = secondGlow != null && IsChildGlowing(secondGlow, glowNode);
            return childGlow || secondGlowing;
        }

        if ((nodeGraph.ChildGraph) == null)
        {
            return false;
        }
        return IsChildGlowing(nodeGraph.ChildGraph, glowNode);
    }

    /// <summary>
    /// Highlights the line from each node to its parent, climbing until glowingNode is reached.
    /// Callers pass a pair already found on one chain, so the climb reaches glowingNode before
    /// running out of parents.
    /// </summary>
    private void HighlightLinesFromChild(INodeGraph nodeGraph, INodeGraph glowingNode)
    {
        if (nodeGraph == glowingNode)
        {
            return;
        }
        jsRunTime.InvokeVoidAsync("highLightLine", nodeGraph.Parent.Id, nodeGraph.Id);
        HighlightLinesFromChild(nodeGraph.Parent, glowingNode);
    }

    /// <summary>
    /// Removing a handler field that was never assigned is a no-op, so the unsubscription does not
    /// depend on which type-specific subscriptions were made.
    /// </summary>
    void IDisposable.Dispose()
    {
        NodeGraphEditorState.OnDrag -= onDragHandler;
        NodeGraphEditorState.OnDrop -= onDropHandler;
        NodeGraphEditorState.OnGlow -= onGlowHandler;
        NodeGraphEditorState.OnGlowOff -= onGlowOffHandler;
        NodeGraphEditorState.OnMainActionHover -= onMainActionHoverHandler;
        NodeGraphEditorState.OnLoopActionEnter -= onLoopActionEnterHandler;
        NodeGraphEditorState.OnBreakOrContinueEnter -= onBreakOrContinueEnterHandler;
        NodeGraphEditorState.OnDataSourceEnter -= onDataSourceEnterHandler;
        NodeGraphEditorState.OnDataFeederEnter -= onDataFeederEnterHandler;
        NodeGraphEditorState.OnDowloadActionEnter -= onDownloadActionEnterHandler;
        ActionDebugHandler.OnBreakpointHit -= onBreakpointHitHandler;
        ActionDebugHandler.OnBreakpointContinue -= onBreakpointContinueHandler;

        // Drops this node from the shared glow list so later highlighting no longer considers it.
        NodeGraphEditorState.GlowingNodes.Remove(this.NodeGraph);

        // Flags every node so that each one's next OnAfterRender runs InitDrag and DrawLine again.
        foreach (var node in NodeGraphEditorState.Nodes)
        {
            node.NeedsLineDrawing = true;
        }
        // Cancels the paused run's token unless cancellation was already requested.
        if(cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel();
        }
    }
}
