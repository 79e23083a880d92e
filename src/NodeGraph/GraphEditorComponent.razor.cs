namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph
{
    using Blazored.Toast.Services;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using Pelvevan.Models.Actions.Graph;
    using Pelvevan.Models.Actions;
    using Pelvevan.Services;
    using Microsoft.JSInterop;
    using Pelvevan.Blazor.Editor.Data;
    using Pelvevan.Blazor.Editor.Services;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Threading;
    using Pelvevan.Core.BusinessControllers.Actions;
    using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;
    using Pelvevan.Models;
    using Syncfusion.Blazor.Popups;

    /// <summary>
    /// Main component for displaying and editing actions as a graph.
    /// Handles interactions, drag-and-drop, debugging, and state management for node graphs.
    /// </summary>
    public class GraphEditorComponent : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the component is initiated.
        /// </summary>
        private bool isInitiated;

        /// <summary>
        /// Gets or sets a value indicating whether the component is initiated with drag and drop.
        /// </summary>
        private bool isDragInitiated;

        /// <summary>
        /// Gets or sets a value indicating whether the user debug is started.
        /// </summary>
        private bool isDebugStarted;

        /// <summary>
        /// Gets or sets a value indicating whether it's debugging.
        /// </summary>
        private bool isDebugging;

        /// <summary>
        /// Gets or sets a value indicating whether the component is reloading.
        /// </summary>
        private bool isReloading;

        /// <summary>
        /// The cancellation token source for asynchronous operations.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;

        /// <summary>
        /// Holds the debug handler created for the sub action that is being debugged.
        /// </summary>
        private ActionDebugHandler? subscribedSubActionDebugHandler;

        /// <summary>
        /// Gets or sets a value indicating whether the action edit pop-up has been opened.
        /// </summary>
        private bool popupInitiated = false;

        /// <summary>
        /// The node graph states whose events this component is subscribed to.
        /// </summary>
        private readonly HashSet<NodeGraphEditState> subscribedNodeGraphStates = new HashSet<NodeGraphEditState>();

        /// <summary>
        /// The action debug handlers whose events this component is subscribed to.
        /// </summary>
        private readonly HashSet<ActionDebugHandler> subscribedActionDebugHandlers = new HashSet<ActionDebugHandler>();

        /// <summary>
        /// The sub action handlers whose breakpoint events this component is subscribed to.
        /// </summary>
        private readonly HashSet<ActionHandler> subscribedSubActionHandlers = new HashSet<ActionHandler>();

        /// <summary>
        /// Gets or sets the user service instance for accessing user details.
        /// </summary>
        [Inject]
        private IUserService userService { get; set; } = null!;

        /// <summary>
        /// Gets or sets the service provider instance for managing dependencies.
        /// </summary>
        [Inject]
        private IServiceProvider serviceProvider { get; set; } = null!;

        /// <summary>
        /// Gets or sets the action service instance for managing actions.
        /// </summary>
        [Inject]
        private IActionService actionService { get; set; } = null!;

        /// <summary>
        /// Gets or sets the JS runtime instance for accessing JS functions.
        /// </summary>
        [Inject]
        private IJSRuntime jsRunTime { get; set; } = null!;

        /// <summary>
        /// Gets or sets a value indicating whether the component is a sub action debugging.
        /// </summary>
        [Parameter]
        public bool SubActionDebugging { get; set; }

        /// <summary>
        /// Gets or sets the action associated with this component.
        /// </summary>
        [Parameter]
        public IAction? Action { get; set; }

        /// <summary>
        /// Gets or sets the state of the node graph editor.
        /// </summary>
        [Parameter]
        public NodeGraphEditState NodeGraphEditorState { get; set; }


        /// <summary>
        /// Gets or sets the handler for managing debug-related methods for the action and sub actions.
        /// </summary>
        [Parameter]
        public ActionDebugHandler? ActionDebugHandler { get; set; }

        /// <summary>
        /// Gets or sets the event callback for when the main action is selected.
        /// </summary>
        [Parameter]
        public EventCallback<IAction> OnMainActionSelection { get; set; }

        /// <summary>
        /// Gets or sets the ID of the item to automatically show pop-up for when loaded.
        /// </summary>
        [Parameter]
        public string? PopupActionId { get; set; } = null;

        /// <summary>
        /// Renders the graph frame with its nodes, the debug information dialog and the debug forms.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<NodeGraphEditState>>(0);
            builder.AddComponentParameter(1, "Name", "NodeGraphEditorState");
            builder.AddComponentParameter(2, "Value", this.NodeGraphEditorState);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stateBuilder =>
            {
                stateBuilder.OpenComponent<CascadingValue<ActionDebugHandler>>(4);
                stateBuilder.AddComponentParameter(5, "Name", "ActionDebugHandler");
                stateBuilder.AddComponentParameter(6, "Value", this.ActionDebugHandler);
                stateBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    // Nothing is rendered for the graph while reloading or before a state exists.
                    // The input and debug forms below are still always rendered.
                    if (this.NodeGraphEditorState != null && !this.isReloading)
                    {
                        if (!this.SubActionDebugging)
                        {
                            // The new item palette is hidden while a sub-action is being debugged,
                            // so nodes cannot be added to a nested graph during a debug session.
                            contentBuilder.OpenComponent<NewActionItems>(8);
                            contentBuilder.CloseComponent();
                        }

                        contentBuilder.OpenElement(9, "div");
                        contentBuilder.AddAttribute(10, "class", "graph-main-frame");
                        contentBuilder.AddAttribute(11, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, this.OnDrop));
                        // Cancelling dragover in the browser is required for the ondrop event to
                        // fire on this frame.
                        contentBuilder.AddAttribute(12, "ondragover", "event.preventDefault()");
                        contentBuilder.OpenElement(13, "div");
                        contentBuilder.AddAttribute(14, "class", "graph-main-inner");
                        contentBuilder.AddMarkupContent(15, "<div id=\"movingDiv\" style=\"position: absolute;  /* Ensure the div doesn't block cursor events */ width: 1px; height: 1px;  opacity:0;\"></div>");
                        foreach (INodeGraph node in this.NodeGraphEditorState.Nodes)
                        {
                            contentBuilder.OpenComponent<NodeGraphComponent>(16);
                            contentBuilder.AddComponentParameter(17, "NodeGraph", node);
                            contentBuilder.CloseComponent();
                        }

                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();

                        // The debug dialog is shown only while an action is stopped at a
                        // breakpoint, and it closes when OnActionFinished clears DebuggingAction.
                        if (this.ActionDebugHandler?.DebuggingAction != null)
                        {
                            contentBuilder.OpenComponent<SfDialog>(18);
                            contentBuilder.AddComponentParameter(19, "Visible", true);
                            contentBuilder.AddComponentParameter(20, "IsModal", false);
                            contentBuilder.AddComponentParameter(21, "AllowDragging", true);
                            contentBuilder.AddComponentParameter(22, "CloseOnEscape", false);
                            contentBuilder.AddComponentParameter(23, "ShowCloseIcon", false);
                            contentBuilder.AddComponentParameter(24, "EnableResize", true);
                            contentBuilder.AddComponentParameter(25, "Width", "50%");
                            contentBuilder.AddComponentParameter(26, "Height", "50%");
                            contentBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(dialogBuilder =>
                            {
                                dialogBuilder.OpenComponent<DialogTemplates>(28);
                                dialogBuilder.AddAttribute(29, "Header", (RenderFragment)(headerBuilder =>
                                {
                                    headerBuilder.AddContent(30, this.ActionDebugHandler?.DebuggingAction?.Name);
                                }));
                                dialogBuilder.AddAttribute(31, "Content", (RenderFragment)(bodyBuilder =>
                                {
                                    bodyBuilder.OpenComponent<ActionDebugInformationComponent>(32);
                                    bodyBuilder.AddComponentParameter(33, "Action", this.ActionDebugHandler?.DebuggingAction);
                                    bodyBuilder.CloseComponent();
                                }));
                                dialogBuilder.CloseComponent();
                                dialogBuilder.AddMarkupContent(34, "\n                    ");
                                dialogBuilder.OpenComponent<DialogPositionData>(35);
                                dialogBuilder.AddComponentParameter(36, "X", "right");
                                dialogBuilder.AddComponentParameter(37, "Y", "top");
                                dialogBuilder.CloseComponent();
                            }));
                            contentBuilder.CloseComponent();
                        }
                    }

                    contentBuilder.OpenComponent<InputActionForm>(38);
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(39, "\n    ");
                    contentBuilder.OpenComponent<DebugSbeSubmitForm>(40);
                    contentBuilder.CloseComponent();
                }));
                stateBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Initializes the node graph editor state and action debug handler
        /// if they are not already initialized. This method is called when the parameters
        /// are set.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (this.NodeGraphEditorState == null)
            {
                this.NodeGraphEditorState = new(this.Action, this.jsRunTime);
            }

            if (this.ActionDebugHandler == null)
            {
                // The debug handler is built from the main action of the graph state, so the graph
                // state has to be created first.
                this.ActionDebugHandler = new(this.NodeGraphEditorState.MainAction as IAction, this.serviceProvider, this.Solution);
            }

            if (this.NodeGraphEditorState.MainAction != null && !this.isInitiated)
            {
                this.InitiateNodeGraphEditState();
            }
        }

        /// <summary>
        /// Initializes the node graph editor state by setting up the main action editor,
        /// extracting child nodes from the main action, and subscribing to node graph
        /// and action debug events.
        /// </summary>
        private void InitiateNodeGraphEditState()
        {
            // Preserve current visibility state
            bool currentEditorVisibility = false;
            if (this.NodeGraphEditorState != null)
            {
                currentEditorVisibility = this.NodeGraphEditorState.ShowMainActionEditor;
            }

            // The editor visibility is saved before the setup and written back, so re-initialising
            // does not hide an editor the user had open.
            this.NodeGraphEditorState.ShowMainActionEditor = currentEditorVisibility;

            if (this.Action != null)
            {
                // Extract child nodes from the main action (if available)
                if (this.NodeGraphEditorState.MainAction != null)
                {
                    this.NodeGraphEditorState.Nodes = this.NodeGraphEditorState.MainAction.GetChildrenOfType<INodeGraph>().ToList();
                }

                // Subscribe to NodeGraphEditState events if not already subscribed
                if (this.subscribedNodeGraphStates.Add(this.NodeGraphEditorState))
                {
                    this.NodeGraphEditorState.OnDrag += this.OnNodeGraphDrag;
                    this.NodeGraphEditorState.OnDrop += this.OnNodeGraphDrop;
                    this.NodeGraphEditorState.OnRelationRemoved += this.OnRelationRemoved;
                    this.NodeGraphEditorState.OnNodeRemove += this.OnNodeRemove;
                    this.NodeGraphEditorState.OnLayoutChange += this.OnLayoutChange;
                }

                // Subscribe to ActionDebugHandler events if not already subscribed
                if (this.subscribedActionDebugHandlers.Add(this.ActionDebugHandler))
                {
                    this.ActionDebugHandler.OnDebugStatusChange += this.OnDebugStatusChange;
                    this.ActionDebugHandler.OnBreakpointHit += this.OnBreakpointHit;
                    this.ActionDebugHandler.OnStepIntoInitated += this.OnStepIntoInitiated;
                    this.ActionDebugHandler.OnStepOut += this.OnStepOut;
                    this.ActionDebugHandler.OnActionFinished += this.OnActionFinished;
                }

                // Reset component flags
                this.isDragInitiated = false;
                // The flag stops OnParametersSet from rebuilding Nodes on later renders. Resetting
                // isDragInitiated makes OnAfterRender call initDrag again for the new set of
                // nodes.
                this.isInitiated = true;
            }
        }

        /// <summary>
        /// Called after the component has rendered. Handles drag initialization and opens the action edit popup if needed.
        /// </summary>
        /// <param name="firstRender">If it's the first time running this part of the code for this component.</param>
        protected override void OnAfterRender(bool firstRender)
        {
            if (!this.isDragInitiated)
            {
                try
                {
                    // The call is not awaited, so only exceptions thrown synchronously reach the
                    // catch block. The flag is set even if the JS call later fails.
                    this.jsRunTime.InvokeVoidAsync("initDrag");
                    this.isDragInitiated = true;
                }
                catch (Exception)
                {
                    // Ignored: likely due to JSInterop exception on first render
                }
            }

            if (!string.IsNullOrEmpty(this.PopupActionId) && !this.popupInitiated)
            {
                // PopupActionId is handled once per component instance because it runs after a
                // render, once the nodes exist in the DOM.
                this.NodeGraphEditorState.OpenActionEditPopup(this.PopupActionId, false);
                this.popupInitiated = true;
            }
        }

        /// <summary>
        /// Handles a drop event inside the node graph editor.
        /// Adds a new node if a drag is initiated.
        /// </summary>
        /// <param name="args">Drag-and-drop event arguments.</param>
        private async Task OnDrop(DragEventArgs args)
        {
            if (this.NodeGraphEditorState.DragMode == NodeGraphDragMode.NewItem)
            {
                // Tag new action with current user ID if applicable
                if (this.NodeGraphEditorState.DraggedItem is BackgroundAction bgAction)
                {
                    bgAction.UserId = this.userService._loggedInUser.LoggedInUserID.ToString();
                }

                INodeGraph newItem = this.NodeGraphEditorState.DraggedItem;
                newItem.Position.Position = "absolute";
                // The drop coordinates are browser client coordinates used directly as absolute
                // CSS offsets.
                newItem.Position.Top = args.ClientY + "px";
                newItem.Position.Left = args.ClientX + "px";

                // First item added becomes the main action
                if (this.NodeGraphEditorState.MainAction == null && this.NodeGraphEditorState.DraggedItem is IStartingAction)
                {
                    this.NodeGraphEditorState.ShowMainActionEditor = true;
                    this.NodeGraphEditorState.MainAction = this.NodeGraphEditorState.DraggedItem;
                    await this.OnMainActionSelection.InvokeAsync(this.NodeGraphEditorState.DraggedItem as IAction);
                }
                else
                {
                    // Starting actions keep their own name, and only other items get a generated
                    // unique name.
                    if (this.NodeGraphEditorState.DraggedItem is not IStartingAction)
                    {
                        // Append unique name
                        this.CreateBasicName(this.NodeGraphEditorState.DraggedItem);
                    }

                    this.NodeGraphEditorState.Nodes.Add(this.NodeGraphEditorState.DraggedItem);
                }
            }
        }

        /// <summary>
        /// Sets the trailing point for an existing node that is being dragged and refreshes the UI.
        /// </summary>
        private async void OnNodeGraphDrag()
        {
            if (this.NodeGraphEditorState.DragMode != NodeGraphDragMode.NewItem)
            {
                try
                {
                    // The drag mode is passed as its enum name so the script can tell what kind of
                    // drag is in progress. New items are skipped because OnDrop positions them
                    // instead.
                    await this.jsRunTime.InvokeVoidAsync("SetTrailingPoint", [this.NodeGraphEditorState.DraggedItem.Id, this.NodeGraphEditorState.DragMode.ToString()]);
                    await this.InvokeAsync(this.StateHasChanged);
                }
                catch (JSException)
                {
                    // JS interop call may fail - ignore
                }
            }
        }

        /// <summary>
        /// Handles node drop events to reset drag state and UI.
        /// </summary>
        private async void OnNodeGraphDrop()
        {
            try
            {
                await this.jsRunTime.InvokeVoidAsync("RemoveTrailingPoint");
                await this.InvokeAsync(this.StateHasChanged);
            }
            catch (JSException)
            {
                // JS interop call may fail - ignore
            }
        }

        /// <summary>
        /// Handles relation removal between action nodes.
        /// Re-renders the UI.
        /// </summary>
        private async void OnRelationRemoved()
        {
            // Re-render UI after removing relation
            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Handles node removal from the node graph.
        /// Re-renders the UI after the node has been removed.
        /// </summary>
        private async void OnNodeRemove()
        {
            // Re-render UI after node removal
            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Handles node layout updates (e.g., position changes).
        /// Re-renders the UI and redraws the graph lines.
        /// </summary>
        private async void OnLayoutChange()
        {
            // Re-render UI after layout change
            await this.InvokeAsync(this.StateHasChanged);

            // The short delay gives the browser time to apply the new layout before the script
            // measures node positions to draw the lines.
            await Task.Delay(100);
            await this.jsRunTime.InvokeVoidAsync("redrawLines");
        }

        /// <summary>
        /// Handles changes in the debug state (start/stop).
        /// </summary>
        private async void OnDebugStatusChange()
        {
            // Re-render UI after debug status changes
            await this.InvokeAsync(this.StateHasChanged);

            try
            {
                // Redraw the lines between the nodes
                await this.jsRunTime.InvokeVoidAsync("redrawLines");
            }
            catch (Exception)
            {
                // Optional exception handling for redraw failures
            }
        }

        /// <summary>
        /// Handles the breakpoint hit event during debugging.
        /// Stores the cancellation token source of the running action.
        /// </summary>
        /// <param name="action">The action where the breakpoint occurred.</param>
        /// <param name="breakpoint">The breakpoint position.</param>
        /// <param name="ct">The cancellation token source for cancelling the action.</param>
        private void OnBreakpointHit(IAction action, BreakpointPosition breakpoint, CancellationTokenSource ct)
        {
            this.cancellationTokenSource = ct;
        }

        /// <summary>
        /// Handles UI transition for stepping into a sub-action during debugging.
        /// Creates a new ActionDebugHandler context for the sub action, updates the graph editor state,
        /// and subscribes to the breakpoint hit event for the sub action handler.
        /// </summary>
        private async void OnStepIntoInitiated(IAction action, ActionHandler subActionHandler, TaskCompletionSource<bool> taskCompletion, CancellationTokenSource ct)
        {
            // Keep the cancellation token source of the running action
            this.cancellationTokenSource = ct;

            // Create a new debug context for the sub-action
            this.ActionDebugHandler = new ActionDebugHandler(action, this.serviceProvider, this.Solution, subActionHandler)
            {
                ActionRunning = true,
                Parent = this.ActionDebugHandler
            };

            // Create and assign a new state for UI rendering of the sub-action
            this.NodeGraphEditorState = new NodeGraphEditState(action, this.jsRunTime) { ParentGraph = this.NodeGraphEditorState };

            // The old lines are removed without waiting, so the graph state switch is not blocked
            // by JS interop.
            _ = this.jsRunTime.InvokeVoidAsync("removeLines");

            // Redraw nodes and lines to reflect new state
            this.NodeGraphEditorState.NodesNeedRedrawing();

            // Initialize UI state for new sub-action
            this.InitiateNodeGraphEditState();

            // Subscribe to breakpoint hit from the sub action handler
            this.subscribedSubActionHandlers.Add(subActionHandler);
            this.subscribedSubActionDebugHandler = this.ActionDebugHandler;
            subActionHandler.OnBreakpointHit += this.OnSubActionBreakpointHit;

            await this.InvokeAsync(this.StateHasChanged);

            // The debugger waits on this source before it continues, so it must complete only
            // after the sub-action graph has been set up and rendered.
            _ = taskCompletion.TrySetResult(true);
        }

        /// <summary>
        /// Handles breakpoint hits during debugging of a sub action.
        /// Subscribed from the OnStepIntoInitiated method.
        /// Sets breakpoint state on the sub action debug handler and propagates a breakpoint hit.
        /// </summary>
        /// <param name="action">The action where the breakpoint occurred.</param>
        /// <param name="breakpointPosition">The breakpoint position.</param>
        /// <param name="taskSource">The task completion source for breakpoint result.</param>
        /// <param name="ct">The cancellation token source for cancelling the operation.</param>
        private void OnSubActionBreakpointHit(IAction action, BreakpointPosition breakpointPosition, TaskCompletionSource<BreakpointResult> taskSource, CancellationTokenSource ct)
        {
            this.cancellationTokenSource = ct;

            // This relies on OnStepIntoInitiated having assigned the sub-action debug handler
            // before subscribing to this event, so the handler is never null when the event fires.
            this.subscribedSubActionDebugHandler!.DebuggingAction = action;
            this.subscribedSubActionDebugHandler!.BreakpointPosition = breakpointPosition;
            this.subscribedSubActionDebugHandler!.TaskCompletionSource = taskSource;
            this.subscribedSubActionDebugHandler!.BreakPointActive = true;
            // The status change event is raised before the breakpoint event, so listeners
            // re-render with the new breakpoint state before the cancellation token source is
            // stored. OnBreakpointHit on this component is also reached through this event if it
            // is subscribed to the sub-action debug handler.
            this.subscribedSubActionDebugHandler!.OnDebugStatusChange?.Invoke();
            this.subscribedSubActionDebugHandler!.OnBreakpointHit?.Invoke(action, breakpointPosition, ct);
        }

        /// <summary>
        /// Handles the step-out event in sub-action debugging.
        /// Restores the UI to the parent node context and updates the node graph
        /// to show the transition back to the parent action.
        /// </summary>
        /// <param name="stepOutTc">The task completion source to signal end of step-out.</param>
        /// <param name="ct">The cancellation token source of the running action.</param>
        private async void OnStepOut(TaskCompletionSource<bool> stepOutTc, CancellationTokenSource ct)
        {
            // Keep the cancellation token source of the running action
            this.cancellationTokenSource = ct;

            // This call is awaited, so if the JS call fails the parent state is not restored and
            // stepOutTc is never completed.
            await this.jsRunTime.InvokeVoidAsync("removeLines");

            // Restore the parent's node graph state
            this.NodeGraphEditorState = this.NodeGraphEditorState.ParentGraph!;

            // Force redraw of nodes and lines to reflect parent state
            this.NodeGraphEditorState.NodesNeedRedrawing();

            // Restore the parent's action debug handler
            this.ActionDebugHandler = this.ActionDebugHandler!.Parent!;
            this.subscribedSubActionDebugHandler = this.ActionDebugHandler;

            await this.InvokeAsync(this.StateHasChanged);

            // Signal that the step-out operation has completed successfully
            stepOutTc.TrySetResult(true);
        }

        /// <summary>
        /// Handles actions that have finished execution and updates the debug state.
        /// Clears the debugging action and refreshes the UI.
        /// </summary>
        private async void OnActionFinished()
        {
            // Stop debugging
            this.ActionDebugHandler!.DebuggingAction = null;

            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Creates a basic name for a node graph item by replacing the display name with "new" + DisplayName,
        /// removing spaces, and ensuring uniqueness among existing nodes by appending a number.
        /// </summary>
        /// <param name="actionGraph">The node graph item to rename.</param>
        /// <remarks>
        /// This whole method is automatically run for every action added to the visual node graph,
        /// so care should be taken to ensure that any changes made do not disrupt the functionality of the action manager backend.
        /// </remarks>
        private void CreateBasicName(INodeGraph actionGraph)
        {
            var graph = actionGraph as IAction;

            // The base name is "new" followed by the display name with all spaces removed, for
            // example "Send Mail" gives "newSendMail". This cast assumes every dragged node graph
            // item also implements IAction.
            actionGraph.Name = ("new" + graph.DisplayName).Replace(" ", string.Empty);
            string baseName = actionGraph.Name;
            int i = 1;
            // The counter grows until no existing node has the candidate name. For example, with
            // nodes "newX" and "newX1", the name becomes "newX2" whatever the order of the list.
            while (this.NodeGraphEditorState.Nodes.Any(itm => itm.Name == actionGraph.Name))
            {
                actionGraph.Name = baseName + $"{i}";
                i++;
            }
        }

        /// <summary>
        /// Unsubscribes from handler methods.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach (var item in this.subscribedNodeGraphStates)
            {
                item.OnDrag -= this.OnNodeGraphDrag;
                item.OnDrop -= this.OnNodeGraphDrop;
                item.OnRelationRemoved -= this.OnRelationRemoved;
                item.OnNodeRemove -= this.OnNodeRemove;
                item.OnLayoutChange -= this.OnLayoutChange;
            }

            foreach (var item in this.subscribedActionDebugHandlers)
            {
                item.OnDebugStatusChange -= this.OnDebugStatusChange;
                item.OnBreakpointHit -= this.OnBreakpointHit;
                item.OnStepIntoInitated -= this.OnStepIntoInitiated;
                item.OnStepOut -= this.OnStepOut;
                item.OnActionFinished -= this.OnActionFinished;
            }

            foreach (var item in this.subscribedSubActionHandlers)
            {
                item.OnBreakpointHit -= this.OnSubActionBreakpointHit;
            }

            // Cancelling on dispose stops a running debug action from staying paused after the
            // editor is closed. An already cancelled source is left alone.
            if (this.cancellationTokenSource != null && !this.cancellationTokenSource.IsCancellationRequested)
            {
                this.cancellationTokenSource.Cancel();
            }
        }
    }
}
