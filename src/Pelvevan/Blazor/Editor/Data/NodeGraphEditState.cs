/*
 * Holds the editing state of one graph of actions in a Blazor editor. It turns user gestures such
 * as dragging, dropping, removing, hovering and opening popups into changes on the action objects,
 * plus calls to page-side JavaScript that draw or erase the connecting lines. Every change to a
 * link is followed by RefreshPassOnVariables, which recomputes the variables handed down from the
 * main action, and then by a delegate hook so the hosting component can react. Dragging takes two
 * steps: StartDragging or DragNewItem records DraggedItem and DragMode, and DroppedItem or
 * DragCanceled consumes and clears them. A second part walks the action chain from a given action
 * to find where a variable, identified by name and source action, is referenced, collecting for
 * each action the places it was found and, when asked, rewriting $$...$$ tokens to a new name.
 */
using Microsoft.JSInterop;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Models.EditModel;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelvevan.Application;

namespace Pelvevan.Blazor.Editor.Data
{
    /// <summary>
    /// Most hooks are invoked with the null-conditional operator, so leaving one unassigned just
    /// skips it. OnNodeRemove in RemoveAction and OnDrop in DroppedItem are invoked directly and
    /// need a handler assigned before those methods run.
    /// </summary>
    public class NodeGraphEditState
    {
        /// <summary>
        /// JavaScript runtime used to call the page functions "removeLine" and "DrawLine", which
        /// keep the drawn connectors in step with the Action, SecondAction and ThirdAction links
        /// held on the model objects.
        /// </summary>
        private readonly IJSRuntime jsRunTime;
        private readonly IActionService actionService;
        private readonly PelvevanSolution solution;

        #region Delegate Actions
        /// <summary>
        /// Call syncfusion menu for entered ID of action
        /// </summary>
        public System.Action<string> OnContextMenuOpen { get; set; }
        /// <summary>
        /// Call syncfusion menu for entered ID of action on add
        /// </summary>
        public System.Action<string> OnEditCall { get; set; }
        /// <summary>
        /// Call on cursor going over a loop belonging to the ID
        /// </summary>
        public System.Action<string> OnLoopActionEnter { get; set; }
        /// <summary>
        /// Call on cursor going over a data belonging to the ID
        /// </summary>
        public System.Action<string> OnDataSourceEnter { get; set; }
        /// <summary>
        /// Call on cursor going over a data consumer belonging to the ID
        /// </summary>
        public System.Action<string> OnDataFeederEnter { get; set; }
        /// <summary>
        /// Call on cursor going over a download belonging to the ID
        /// </summary>
        public System.Action<string> OnDowloadActionEnter { get; set; }
        /// <summary>
        /// Call on a popup request for editing
        /// </summary>
        public System.Action<string, bool> OnActionEditPopupOpen { get; set; }
        /// <summary>
        /// Call on popup close request, null or empty ID for main node
        /// </summary>
        public System.Action<string> OnActionEditPopupClose { get; set; }
        /// <summary>
        /// Call on save of popup of action
        /// </summary>
        public System.Action<string> OnActionSave { get; set; }
        /// <summary>
        /// Call on cursor going over a break/continue belonging to the ID
        /// </summary>
        public System.Action<string> OnBreakOrContinueEnter { get; set; }
        /// <summary>
        /// Call on cursor going over the main action
        /// </summary>
        public System.Action OnMainActionHover { get; set; }
        /// <summary>
        /// Call for emphasis to the operation with the entered ID
        /// </summary>
        public System.Action<string> OnGlow { get; set; }
        /// <summary>
        /// Call to remove emphasis to all operation
        /// </summary>
        public System.Action OnGlowOff { get; set; }
        /// <summary>
        /// Call for mouse over a failed method for ID
        /// </summary>
        public System.Action<string> OnMethodErrorHover { get; set; }
        /// <summary>
        /// Call for start drag and drop
        /// </summary>
        public System.Action OnDrag { get; set; }
        /// <summary>
        /// Call for remove a node
        /// </summary>
        public System.Action OnNodeRemove { get; set; }
        /// <summary>
        /// Call for stop drag and drop
        /// </summary>
        public System.Action OnDrop { get; set; }
        /// <summary>
        /// Call when relation destroyed
        /// </summary>
        public System.Action OnRelationRemoved { get; set; }
        /// <summary>
        /// Call for when a new node is dropped
        /// </summary>
        public System.Action OnNewItemDropped { get; set; }
        /// <summary>
        /// Call when conventional layout needed
        /// </summary>
        public System.Action OnLayoutChange { get; set; }
        /// <summary>
        /// Call for when for graph needs to be revalidated
        /// </summary>
        public System.Action OnRevalidation { get; set; }
        #endregion
        #region Public Variables
        /// <summary>
        /// Main action node of graph
        /// </summary>
        public INodeGraph MainAction { get; set; }
        /// <summary>
        /// Indicate if the main should be edited after clicking the main action of graph
        /// </summary>
        public bool ShowMainActionEditor { get; set; }
        /// <summary>
        /// Currently dragged item
        /// </summary>
        public INodeGraph DraggedItem { get; private set; }
        /// <summary>
        /// List of nodes in the graph
        /// </summary>
        public List<INodeGraph> Nodes { get; set; } = new List<INodeGraph>();
        /// <summary>
        /// List of Glowing nodes in the graph
        /// </summary>
        public List<INodeGraph> GlowingNodes { get; set; } = new List<INodeGraph>();
        /// <summary>
        /// Current start position of dragging
        /// </summary>
        public NodeGraphDragMode DragMode { get; set; }
        /// <summary>
        /// Incoming variables of initial, main action
        /// </summary>
        public List<ActionVariableMeta> InitialIncomingVariables { get; set; }
        /// <summary>
        /// Incoming cascaded variables of initial, main action
        /// </summary>
        public List<ActionVariableMeta> InitialCascadedIncomingVariables { get; set; }
        /// <summary>
        /// Incoming index variables of initial, main action
        /// </summary>
        public List<ActionVariableMeta> InitialIndexVariables { get; set; }
        /// <summary>
        /// Node grah where this node is embedded into
        /// </summary>
        public NodeGraphEditState ParentGraph { get; set; }

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="action">Main action</param>
        /// <param name="jsRunTime">JS runtime where the graph is drawed</param>
        public NodeGraphEditState(IAction action, IJSRuntime jsRunTime)
        {
            // The "as" cast yields null when the action is not an INodeGraph, and later members
            // such as ReOrderNodes, ResetLayout and RefreshPassOnVariables dereference MainAction
            // without a check.
            MainAction = action as INodeGraph;
            this.jsRunTime = jsRunTime;

            // Three fresh lists are created here, so this state owns its starting variables; the
            // other constructor stores lists handed in by the caller instead.
            InitialCascadedIncomingVariables = new List<ActionVariableMeta>();
            InitialIncomingVariables = new List<ActionVariableMeta>();
            InitialIndexVariables = new List<ActionVariableMeta>();

            // A null action skips the initial pass; otherwise PassOnVariables receives the three
            // lists as the starting variables of the main action.
            action?.PassOnVariables(InitialIncomingVariables, InitialCascadedIncomingVariables, InitialIndexVariables);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="action">Main action</param>
        /// <param name="jsRunTime">JS runtime where the graph is drawed</param>
        /// <param name="initialIncomingVariables">Incoming variables of initial, main action</param>
        /// <param name="initialCascadedIncomingVariables">Incoming cascaded variables of initial, main action</param>
        /// <param name="initialIndexVariables">Incoming index variables of initial, main action</param>
        public NodeGraphEditState(IAction action, IJSRuntime jsRunTime, List<ActionVariableMeta> initialIncomingVariables, List<ActionVariableMeta> initialCascadedIncomingVariables, List<ActionVariableMeta> initialIndexVariables)
        {
            MainAction = action as INodeGraph;
            this.jsRunTime = jsRunTime;
            // The caller's list objects are stored by reference, not copied, so any later change
            // to them is seen by the caller and by this state alike.
            InitialIncomingVariables = initialIncomingVariables;
            InitialCascadedIncomingVariables = initialCascadedIncomingVariables;
            InitialIndexVariables = initialIndexVariables;
            // The same initial pass as in the other constructor, run only after the lists are
            // assigned so that PassOnVariables works on the caller's lists.
            action?.PassOnVariables(InitialIncomingVariables, InitialCascadedIncomingVariables, InitialIndexVariables);
        }
        /// <summary>
        /// Indicates if the main action is a userinteractive action
        /// </summary>
        /// <returns>If main action is not userinteractive returns false</returns>
        public bool IsMainUserInteractive()
        {
            // Checks run in order. Any BackgroundAction is non-interactive, and a MethodAction is
            // interactive only when its IsUserInteractive flag is set. Every other case, including
            // a null MainAction, falls through to true.
            if (MainAction is BackgroundAction)
            {
                return false;
            }
            if (MainAction is MethodAction ma && !ma.IsUserInteractive)
            {
                return false;
            }
            return true;
        }

        #region Replaceable funcitons
        /// <summary>
        /// Rebuilds Nodes from the current links. Example: if Nodes held the main action, its
        /// children and one detached node X whose Parent is null, the new list is the main action's
        /// INodeGraph children followed by X's children.
        /// </summary>
        public void ReOrderNodes()
        {
            // Computed from the old list before Nodes is replaced. Any node without a Parent,
            // other than the main action, is treated as the root of a separate chain; without this
            // snapshot those chains would drop out of Nodes.
            List<INodeGraph> embeddedGraphs = Nodes.Where(x => x.Parent == null && x != MainAction).ToList();

            // A new list object replaces the old one rather than clearing it, so code still
            // holding the previous Nodes reference keeps the old contents.
            Nodes = MainAction.GetChildrenOfType<INodeGraph>().ToList();

            foreach (var graph in embeddedGraphs)
            {
                // No duplicate check is made here, so a node returned for two different roots
                // appears in Nodes twice.
                Nodes.AddRange(graph.GetChildrenOfType<INodeGraph>().ToList());
            }
        }

        /// <summary>
        /// Flags every node in Nodes so its connecting lines are drawn again.
        /// </summary>
        public void NodesNeedRedrawing()
        {
            // Select is lazy. The ToList call forces the assignment to run for each node, and the
            // resulting list of true values is discarded.
            Nodes.Select(x => x.NeedsLineDrawing = true).ToList();

        }
        #endregion
        #region Edit events

        /// <summary>
        /// Start of the dragging event
        /// </summary>
        /// <param name="draggedItem">The item being dragged</param>
        /// <param name="dragMode">The mode of the dragging happening now</param>
        public void StartDragging(INodeGraph draggedItem, NodeGraphDragMode dragMode)
        {
            // Both fields are set before the hook fires, so OnDrag handlers already see the new
            // DraggedItem and DragMode.
            DragMode = dragMode;
            DraggedItem = draggedItem;
            OnDrag?.Invoke();
        }
        /// <summary>
        /// A new item is dragged and need to be put onto a spot
        /// </summary>
        /// <typeparam name="T">The type of the new item</typeparam>
        public void DragNewItem<T>()
        {
            // T needs a public parameterless constructor, as Activator.CreateInstance<T> requires
            // one.
            T newItem = System.Activator.CreateInstance<T>();
            // When T is not an INodeGraph, DraggedItem and DragMode keep their previous values,
            // yet OnDrag still fires below.
            if (newItem is INodeGraph graph)
            {
                DraggedItem = graph;
                DragMode = NodeGraphDragMode.NewItem;
            }
            OnDrag?.Invoke();
        }

        /// <summary>
        /// Ends a drag without linking anything. DragMode keeps its value until the next
        /// StartDragging or DragNewItem overwrites it.
        /// </summary>
        public void DragCanceled()
        {
            DraggedItem = null;
            // This is the same OnDrop hook a successful drop raises, so handlers cannot tell a
            // cancel from a drop through this call alone.
            OnDrop?.Invoke();
        }
        /// <summary>
        /// Opens edit popup
        /// </summary>
        /// <param name="actionId">Id of the action to edit</param>
        /// <param name="isSubEditAction">Indicates if the edited action is a sub edit action</param>
        public void OpenActionEditPopup(string actionId, bool isSubEditAction)
        {
            // Null or empty ids are ignored, with neither a refresh nor a hook call.
            if (!string.IsNullOrEmpty(actionId))
            {
                // Variables are recomputed before the popup opens, so the editor shows what is
                // available under the current links.
                RefreshPassOnVariables();
                OnActionEditPopupOpen?.Invoke(actionId, isSubEditAction);
            }
        }
        /// <summary>
        /// Forwards the id to OnActionEditPopupClose without any check on its value.
        /// </summary>
        public void CloseEditPopup(string actionId)
        {
            OnActionEditPopupClose?.Invoke(actionId);
        }
        /// <summary>
        /// Removes a child from a parent
        /// </summary>
        /// <param name="Parent">Parent node</param>
        /// <param name="child">Child node</param>
        public async Task RemoveChild(INodeGraph Parent, INodeGraph child)
        {
            // The connector is removed on the page first, and the model links are cleared only
            // after that JavaScript call completes. An exception from the call leaves the model
            // links unchanged.
            await jsRunTime.InvokeVoidAsync("removeLine", Parent.Id, child.Id);
            // Both casts assume the nodes are also IAction. If Parent is not one, action is null
            // and the comparison below throws.
            IAction action = Parent as IAction;
            IAction childAction = child as IAction;
            // This is a reference comparison, so only a link that actually points at this child is
            // cleared and a different successor is never detached.
            if (childAction == action.Action)
            {
                action.Action = null;
            }
            // A double-exit parent is checked as well; if both slots point at the same child, both
            // are cleared.
            if (action is IDoubleExitAction doubleExitAction)
            {
                if (childAction == doubleExitAction.SecondAction)
                {
                    doubleExitAction.SecondAction = null;
                }
            }
            // Removing a link changes which variables flow down the chain, so they are recomputed
            // before the host is told the relation is gone.
            RefreshPassOnVariables();
            OnRelationRemoved?.Invoke();
        }
        /// <summary>
        /// Removes the second child relation from a parent
        /// </summary>
        /// <param name="Parent">Parent node</param>
        public async Task RemoveSecondChild(INodeGraph Parent)
        {
            // Parent must implement IDoubleExitAction and have a SecondAction that is an
            // INodeGraph; otherwise the Id lookup below fails on null.
            IDoubleExitAction parentDoubleExit = Parent as IDoubleExitAction;
            INodeGraph childGraph = parentDoubleExit.SecondAction as INodeGraph;
            // As in RemoveChild, the drawn line is erased first and only then is the model link
            // cleared.
            await jsRunTime.InvokeVoidAsync("removeLine", Parent.Id, childGraph.Id);
            parentDoubleExit.SecondAction = null;
            RefreshPassOnVariables();
            OnRelationRemoved?.Invoke();
        }
        /// <summary>
        /// Removes an action from the graph
        /// </summary>
        /// <param name="action">The record of the action to be removed</param>
        public async Task RemoveAction(IAction action)
        {
            // Detaches the node on both sides before flagging it: first its downstream link, then
            // the link from its parent.
            INodeGraph node = action as INodeGraph;
            if (node.ChildGraph != null)
            {
                // ChildGraph is passed as the child, so RemoveChild clears whichever of this
                // node's Action or SecondAction points at it and erases that line.
                await RemoveChild(node, node.ChildGraph);
            }
            if (node.Parent != null)
            {
                // Here the node itself is the child, so the parent's link to it is cleared and
                // that connector erased.
                await RemoveChild(node.Parent, node);
            }
            // The node is flagged rather than taken out of Nodes here.
            node.MarkAsDelete = true;
            // Invoked without a null check, so an OnNodeRemove handler must be assigned.
            OnNodeRemove.Invoke();
        }
        /// <summary>
        /// Drops current action into place
        /// </summary>
        /// <param name="graphNode">The node record where the node is dropped</param>
        public async Task DroppedItem(INodeGraph graphNode)
        {
            // Dropping a node onto itself, or dropping with nothing being dragged, changes
            // nothing.
            if (graphNode != DraggedItem && DraggedItem != null)
            {
                string startId = "";
                string endId = "";
                // Starts as the current mode's name and is sent to DrawLine. It changes only when
                // an Input drop falls through to a second slot.
                string dragMode = DragMode.ToString();
                // Both the target and the dragged node must be BaseAction; otherwise nothing
                // changes and DraggedItem stays set.
                if (graphNode is BaseAction action && DraggedItem is BaseAction draggedAction)
                {
                    switch (DragMode)
                    {
                        // In Input mode the drag began at an input, so the target node becomes the
                        // parent and the dragged node becomes its successor.
                        case NodeGraphDragMode.Input:
                            //input is not taken, add input
                            if (action.Action == null)
                            {
                                action.Action = draggedAction;
                            }
                            //input taken, and can get second input
                            else if (action is IDoubleExitAction doubleExit)
                            {
                                // Example: dropping onto a double-exit node whose first slot is
                                // taken fills SecondAction and tells DrawLine to style the line as
                                // OutputSecond rather than Input.
                                doubleExit.SecondAction = draggedAction;
                                dragMode = NodeGraphDragMode.OutputSecond.ToString();
                            }
                            // In this mode the line runs from the target, as parent, to the
                            // dragged node.
                            startId = action.Id.ToString();
                            endId = draggedAction.Id.ToString();
                            break;
                        // In Output mode the dragged node is the parent and the target becomes its
                        // next action, so the line runs the other way.
                        case NodeGraphDragMode.Output:
                            draggedAction.Action = action;
                            startId = draggedAction.Id.ToString();
                            endId = action.Id.ToString();
                            break;
                        case NodeGraphDragMode.OutputSecond:
                            // In this mode the dragged node is taken to be double-exit, and the
                            // target fills its second slot; the cast yields null for any other
                            // node.
                            IDoubleExitAction doubleExitAction = DraggedItem as IDoubleExitAction;
                            doubleExitAction.SecondAction = action;
                            startId = draggedAction.Id.ToString();
                            endId = action.Id.ToString();
                            break;
                        case NodeGraphDragMode.OutputThird:
                            // Likewise, the dragged node is taken to implement ITripleExitAction,
                            // and the target fills its third slot.
                            ITripleExitAction tripleExitAction = DraggedItem as ITripleExitAction;
                            tripleExitAction.ThirdAction = action;
                            startId = draggedAction.Id.ToString();
                            endId = action.Id.ToString();
                            break;
                        // NewItem mode sets no link in this switch, and the id strings stay as
                        // initialised.
                        case NodeGraphDragMode.NewItem:
                        default:
                            break;

                    }
                    // Drag state is cleared and OnDrop raised before the JavaScript call is
                    // awaited. OnDrop is invoked without a null check, so it needs a handler.
                    DraggedItem = null;
                    OnDrop.Invoke();
                    await jsRunTime.InvokeVoidAsync("DrawLine", startId, endId, dragMode);
                    // Recomputed last, so the variables carried by the new link flow down to the
                    // nodes after it.
                    RefreshPassOnVariables();
                }

            }
        }
        /// <summary>
        /// Lays the graph out from a fixed origin: the main action is placed at (200, 200), and
        /// positions of the nodes under it are then corrected starting from there.
        /// </summary>
        public void ResetLayout()
        {
            MainAction.SetChildPosition(200, 200);
            // One list is shared by reference through the whole CorrectChildPosition call.
            List<INodeGraph> processed = new List<INodeGraph>();
            MainAction.CorrectChildPosition(ref processed);
            // Nodes is rebuilt after positioning, so the list matches the current links before
            // OnLayoutChange fires.
            ReOrderNodes();
            OnLayoutChange?.Invoke();
        }
        /// <summary>
        /// Any open context menu should be closed, and this id opened
        /// </summary>
        /// <param name="id">Id of the action whose context menu is opened</param>
        public void InvokeContextMenuOpen(string id)
        {
            // Forwards the id to OnContextMenuOpen without any check on its value.
            OnContextMenuOpen?.Invoke(id);
        }
        /// <summary>
        /// Forwards the saved action's id to OnActionSave; unlike the edit paths, no variable
        /// refresh happens here.
        /// </summary>
        public void SaveAction(string id)
        {
            OnActionSave?.Invoke(id);
        }
        /// <summary>
        /// Raises OnRevalidation and changes no state itself.
        /// </summary>
        public void InvokeRevalidation()
        {
            OnRevalidation?.Invoke();
        }
        /// <summary>
        /// Uses the same refresh-then-notify order as OpenActionEditPopup, but without the guard
        /// against an empty id.
        /// </summary>
        public void InvokeEdit(string id)
        {
            RefreshPassOnVariables();
            OnEditCall?.Invoke(id);
        }

        /// <summary>
        /// Re-runs variable propagation from the main action, using the three initial lists as its
        /// inputs. RemoveChild, RemoveSecondChild, DroppedItem and both edit-opening methods call
        /// it so downstream nodes reflect the current links.
        /// </summary>
        public void RefreshPassOnVariables()
        {
            // MainAction must also be an IAction; if the cast yields null, the next line throws.
            IAction mainAction = MainAction as IAction;
            mainAction.PassOnVariables(InitialIncomingVariables, InitialCascadedIncomingVariables, InitialIndexVariables);
        }
        #endregion

        #region BusinessEntityFields
        /// <summary>
        /// Indicate if a property should be visible by its value, and the current selected edit mode
        /// </summary>
        /// <param name="businessEntity">The business entity where the property belongs to</param>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="editMode">The current device edit mode</param>
        /// <returns>If a property is visible</returns>
        public bool IsPropertyVisible(BusinessEntityEditModel businessEntity, string propertyName, EditModes editMode)
        {
            // Two lookups are made: the primary-key and required flags come from the base
            // property, and the input settings come from the entity's own property.
            Pelvevan.Models.EditModel.Property property = businessEntity.GetProperty(propertyName);
            Pelvevan.Models.EditModel.Property baseProperty = businessEntity.GetBaseProperty(propertyName);
            // Primary-key properties are hidden in every edit mode.
            if (baseProperty.PrimaryKey)
            {
                return false;
            }
            // Example: a property with ShowOnAddNew set and EditableOnUpdate clear is visible in
            // AddNew mode and hidden in every other mode.
            if (editMode == EditModes.AddNew)
            {
                if (property.Input.ShowOnAddNew)
                {
                    return true;
                }
            }
            else
            {
                if (property.Input.EditableOnUpdate)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Indicate if a property is required
        /// </summary>
        /// <param name="businessEntity">The business entity where the property belongs to</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>If the property is required</returns>
        public bool IsPropertyRequired(BusinessEntityEditModel businessEntity, string propertyName)
        {
        // Whether a property is required is read from the base property only, whatever the edit
        // mode.
        Pelvevan.Models.EditModel.Property baseProperty = businessEntity.GetBaseProperty(propertyName);
            return baseProperty.Required;
        }
        #endregion

        #region Hover methods
        /// <summary>
        /// Start glowing of the node with the id
        /// </summary>
        /// <param name="actionId">Action id to start glowing</param>
        public void InvokeGlowNode(string actionId)
        {
            // Forwards the id to OnGlow without any check on its value.
            OnGlow?.Invoke(actionId);
        }
        /// <summary>
        /// On tooltip show the entity of the node
        /// </summary>
        /// <param name="action">The node where the mouse is hovering over</param>
        public async Task MouseOverNode(IAction action)
        {
            // Cast once so the ReturnAction case below can read the main action's ActionId.
            var mainAction = MainAction as IAction;
            // The main-action hover fires in addition to the type-specific case below, not instead
            // of it.
            if (action == MainAction)
            {
                OnMainActionHover?.Invoke();
            }
            IAction ac = action;
            // Cases are tried top to bottom and only the first fitting one runs, so a LoopAction
            // is handled by its own case before the ILoopDependable case is reached.
            switch (ac)
            {
                case ReturnAction ra:
                    // Hovering a return node highlights the main action rather than the return
                    // node itself.
                    OnGlow?.Invoke(mainAction.ActionId);
                    break;
                case LoopAction la:
                    // Highlights the loop itself and then whatever LoopTarget names as the data
                    // feeding it.
                    OnLoopActionEnter?.Invoke(la.ActionId);
                    OnDataFeederEnter?.Invoke(la.LoopTarget);
                    break;
                case ILoopDependable ld:
                    // For break and continue nodes, LoopTarget names the loop they belong to, and
                    // that id is what gets highlighted.
                    OnBreakOrContinueEnter?.Invoke(ld.LoopTarget);
                    break;
                case GetEntityListAction getEntityList:
                    // Outgoing variables named BusinessEntityList are highlighted by ID, first the
                    // direct ones and then the cascaded ones.
                    foreach (ActionVariableMeta outgoingSource in getEntityList.OutgoingVariablesMeta.Where(x => x.Variable == "BusinessEntityList"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    foreach (ActionVariableMeta outgoingSource in getEntityList.OutgoingCascadedVariablesMeta.Where(x => x.Variable == "BusinessEntityList"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    break;
                case GetEntityAction getEntityAction:
                    // Unlike the other data-source cases, this one passes each variable's Name,
                    // not its ID, to OnDataSourceEnter.
                    foreach (ActionVariableMeta outgoingSource in getEntityAction.OutgoingVariablesMeta.Where(x=>x.Variable == "BusinessEntityVariable"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.Name);
                    }
                    foreach (ActionVariableMeta outgoingSource in getEntityAction.OutgoingCascadedVariablesMeta.Where(x=>x.Variable == "BusinessEntityVariable"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.Name);
                    }
                    break;
                case GetLookupAction getLookupAction:
                    // The same two-pass pattern, selecting outgoing DataTable variables by ID.
                    foreach (ActionVariableMeta outgoingSource in getLookupAction.OutgoingVariablesMeta.Where(x=>x.Variable == "DataTable"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    foreach (ActionVariableMeta outgoingSource in getLookupAction.OutgoingCascadedVariablesMeta.Where(x=>x.Variable =="DataTable"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    break;
                case LoadFileAction loadFileAction:
                    // The same two-pass pattern, selecting outgoing FileCollection variables by
                    // ID.
                    foreach (ActionVariableMeta outgoingSource in loadFileAction.OutgoingVariablesMeta.Where(x=>x.Variable == "FileCollection"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    foreach (ActionVariableMeta outgoingSource in loadFileAction.OutgoingCascadedVariablesMeta.Where(x=>x.Variable == "FileCollection"))
                    {
                        OnDataSourceEnter?.Invoke(outgoingSource.ID);
                    }
                    break;
                case DownloadAction downloadAction:
                    // Only a Variable-type parameter with a non-empty value names something to
                    // highlight; any other file data gives no highlight.
                    if(downloadAction.FileData.ParameterType == PelvevanParameterType.Variable && !string.IsNullOrEmpty(downloadAction.FileData.Value))
                    {
                        OnDowloadActionEnter?.Invoke(downloadAction.FileData.Value);
                    }
                    break;
            }
        }
        /// <summary>
        /// Only method actions react: for them a non-empty id is highlighted with OnGlow, and every
        /// other action type is ignored.
        /// </summary>
        public async Task MouseOverError(IAction Action, string id = "")
        {
            IAction action = Action;
            switch (action)
            {
                case MethodAction methodAction:
                    if (!string.IsNullOrEmpty(id))
                    {
                        OnGlow?.Invoke(id);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Making sure when hovering away, no highlight is being made anywhere
        /// </summary>
        /// <param name="action">The current action being hovered over</param>
        public async Task MouseLeaveNode(IAction action)
        {
            // Clears the tracked glowing nodes and turns off every highlight, whichever node was
            // left.
            GlowingNodes.Clear();
            OnGlowOff?.Invoke();
        }
        #endregion
        

        #region Rename Variables



        /// <summary>
        /// Walks the chain from action, checking each reachable action for the variable and, when
        /// newVariableName is not empty, renaming the variable inside that action's tokens. Results
        /// collect in usedVariableActionPairs: each key is an action, and its value lists the
        /// places where the variable was found there.
        /// </summary>
        public void VariableInUseActionList(IAction action, ActionVariableMeta actionVariable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName = "")
        {
            // A fresh meta carrying only Name and SourceAction is built. Matching below compares
            // just these two fields, and this copy is what gets passed down the chain.
            ActionVariableMeta variable = new ActionVariableMeta(action) { Name = actionVariable.Name, SourceAction = actionVariable.SourceAction};
            // The switch hands each known type to its own private overload, chosen at compile time
            // from the pattern variable's type. An action type with no case is not checked, but
            // its successors still are.
            switch (action)
            {
                case GetEntityAction getEntityAction:
                    IsVariableInUse(getEntityAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case GetEntityListAction getEntityListAction:
                    IsVariableInUse(getEntityListAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case UpdateEntityAction updateEntityAction:
                    IsVariableInUse(updateEntityAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case UpdateEntityListAction updateEntityListAction:
                    IsVariableInUse(updateEntityListAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case CreateEntityAction createEntityAction:
                    IsVariableInUse(createEntityAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case DeleteEntityAction deleteEntityAction:
                    IsVariableInUse(deleteEntityAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case DeleteEntityListAction deleteEntityListAction:
                    IsVariableInUse(deleteEntityListAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case ConfirmAction confirmAction:
                    IsVariableInUse(confirmAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case AlertAction alertAction:
                    IsVariableInUse(alertAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case ToastAction toastAction:
                    IsVariableInUse(toastAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case IfAction ifAction:
                    IsVariableInUse(ifAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case LoopAction loopAction:
                    IsVariableInUse(loopAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case BreakLoop breakLoop:
                    IsVariableInUse(breakLoop, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case ContinueLoop continueLoop:
                    IsVariableInUse(continueLoop, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case DownloadAction downloadAction:
                    IsVariableInUse(downloadAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case ExportAction exportAction:
                    IsVariableInUse(exportAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case DelayAction delayAction:
                    IsVariableInUse(delayAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case NavigationAction navigationAction:
                    IsVariableInUse(navigationAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case MethodCallerAction methodCallerAction:
                    IsVariableInUse(methodCallerAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                case ReturnAction returnAction:
                    IsVariableInUse(returnAction, variable, ref usedVariableActionPairs, newVariableName);
                    break;
                default:
                    break;
            }
            // Ending actions stop the walk. Otherwise the first successor and, for double-exit
            // actions, the second successor are visited depth-first.
            if (action is not IEndingAction)
            {
                if (action.Action != null)
                {
                    VariableInUseActionList(action.Action, variable, ref usedVariableActionPairs, newVariableName);
                }
                if (action is IDoubleExitAction doubleExitAction)
                {
                    if (doubleExitAction.SecondAction != null)
                    {
                        VariableInUseActionList(doubleExitAction.SecondAction, variable, ref usedVariableActionPairs, newVariableName);
                    }
                }
            }
        }
        /// <summary>
        /// Besides the basic meta lists, RequiredParameters and ReturnParameters are matched by
        /// name and source action.
        /// </summary>
        private void IsVariableInUse(MethodCallerAction methodCaller, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(methodCaller, variable, ref usedVariableActionPairs, newVariableName, false);
            if (methodCaller.RequiredParameters.Any(av => av.Name == variable.Name && av.SourceAction == variable.SourceAction))
            {
                // The entry is created on first use; when both parameter lists match, the label is
                // appended twice.
                if (!usedVariableActionPairs.Keys.Contains(methodCaller))
                {
                    usedVariableActionPairs.Add(methodCaller, new List<string>());
                }
                // A match is recorded under the IncomingIndexVariablesMeta label, the same label
                // VariableInUseBasicMetas uses for the incoming index list.
                usedVariableActionPairs[methodCaller].Add("IncomingIndexVariablesMeta");
            }
            if (methodCaller.ReturnParameters.Any(av => av.Name == variable.Name && av.SourceAction == variable.SourceAction))
            {
                if (!usedVariableActionPairs.Keys.Contains(methodCaller))
                {
                    usedVariableActionPairs.Add(methodCaller, new List<string>());
                }
                usedVariableActionPairs[methodCaller].Add("IncomingIndexVariablesMeta");
            }
        }
        /// <summary>
        /// Return actions are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(ReturnAction retunAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(retunAction, variable, ref usedVariableActionPairs, newVariableName, false);
        }
        /// <summary>
        /// VariableInUseBasicMetas runs first, so the passing types are recorded before the
        /// TargetIdentifier and where-constraint tokens are matched.
        /// </summary>
        private void IsVariableInUse(GetEntityAction getEntityAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(getEntityAction, variable, ref usedVariableActionPairs, newVariableName, false);
            // An empty identifier value is skipped before any token scan.
            if (!string.IsNullOrEmpty(getEntityAction.TargetIdentifier.Value))
            {
                // No entry means the variable appeared in none of this action's meta lists, and
                // then its tokens are not examined at all.
                if (usedVariableActionPairs.TryGetValue(getEntityAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(getEntityAction.TargetIdentifier.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(getEntityAction, ref usedVariableActionPairs, "TargetIdentifier");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            // The rewritten text replaces the whole value. The same check passed
                            // just above, so at least one qualifying token exists to rename.
                            getEntityAction.TargetIdentifier.Value = ChangeVariableNameInParameters(getEntityAction.TargetIdentifier.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
            if (getEntityAction.WhereConstraints.Constraint != null && getEntityAction.WhereConstraints.Constraint.Count > 0)
            {
                // Each matching constraint appends the WhereConstraint label again, so the list
                // can hold repeats.
                foreach (ConstraintEditModel constraint in getEntityAction.WhereConstraints.Constraint)
                {
                    if (usedVariableActionPairs.TryGetValue(getEntityAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(constraint.PropertyValueParameter.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(getEntityAction, ref usedVariableActionPairs, "WhereConstraint");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                constraint.PropertyValueParameter.Value = ChangeVariableNameInParameters(constraint.PropertyValueParameter.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entity lists have no target identifier, so only the meta lists and the where constraints
        /// are scanned.
        /// </summary>
        private void IsVariableInUse(GetEntityListAction getEntityListAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(getEntityListAction, variable, ref usedVariableActionPairs, newVariableName, false);
            // A null or empty constraint list skips the scan.
            if (getEntityListAction.WhereConstraints.Constraint != null && getEntityListAction.WhereConstraints.Constraint.Count > 0)
            {
                foreach (ConstraintEditModel constraint in getEntityListAction.WhereConstraints.Constraint)
                {
                    if (usedVariableActionPairs.TryGetValue(getEntityListAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(constraint.PropertyValueParameter.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(getEntityListAction, ref usedVariableActionPairs, "WhereConstraint");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                constraint.PropertyValueParameter.Value = ChangeVariableNameInParameters(constraint.PropertyValueParameter.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Scans the target identifier and then every update value, renaming in place when a new
        /// name is given.
        /// </summary>
        private void IsVariableInUse(UpdateEntityAction UpdateAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(UpdateAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(UpdateAction.TargetIdentifier.Value))
            {
                if (usedVariableActionPairs.TryGetValue(UpdateAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(UpdateAction.TargetIdentifier.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(UpdateAction, ref usedVariableActionPairs, "TargetIdentifier");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            UpdateAction.TargetIdentifier.Value = ChangeVariableNameInParameters(UpdateAction.TargetIdentifier.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
            // Each part of the chain is checked for null before the count is read.
            if (UpdateAction.UpdateParameters != null && UpdateAction.UpdateParameters.Parameters != null && UpdateAction.UpdateParameters.Parameters.Count > 0)
            {
                foreach (PelvevanParameter updateValues in UpdateAction.UpdateParameters.Parameters)
                {
                    if (usedVariableActionPairs.TryGetValue(UpdateAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(updateValues.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(UpdateAction, ref usedVariableActionPairs, "UpdateParameters");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                // The parameter object is changed in place, so the rename is
                                // visible through UpdateParameters.
                                updateValues.Value = ChangeVariableNameInParameters(updateValues.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The label recorded for constraints here is WhereConstraints, plural, unlike the
        /// WhereConstraint label used by the single-entity and entity-list checks; code reading the
        /// labels must match the exact string.
        /// </summary>
        private void IsVariableInUse(UpdateEntityListAction updateEntityListAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(updateEntityListAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (updateEntityListAction.WhereConstraints.Constraint != null && updateEntityListAction.WhereConstraints.Constraint.Count > 0)
            {
                foreach (ConstraintEditModel constraint in updateEntityListAction.WhereConstraints.Constraint)
                {
                    if (usedVariableActionPairs.TryGetValue(updateEntityListAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(constraint.PropertyValueParameter.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(updateEntityListAction, ref usedVariableActionPairs, "WhereConstraints");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                constraint.PropertyValueParameter.Value = ChangeVariableNameInParameters(constraint.PropertyValueParameter.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
            // Same null-guarded scan of update values as for a single entity.
            if (updateEntityListAction.UpdateParameters != null && updateEntityListAction.UpdateParameters.Parameters != null && updateEntityListAction.UpdateParameters.Parameters.Count > 0)
            {
                foreach (PelvevanParameter updateValues in updateEntityListAction.UpdateParameters.Parameters)
                {
                    if (usedVariableActionPairs.TryGetValue(updateEntityListAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(updateValues.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(updateEntityListAction, ref usedVariableActionPairs, "UpdateParameters");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                            updateValues.Value = ChangeVariableNameInParameters(updateValues.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the create values are scanned besides the meta lists.
        /// </summary>
        private void IsVariableInUse(CreateEntityAction createEntityAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(createEntityAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (createEntityAction.CreateParameters != null && createEntityAction.CreateParameters.Parameters != null && createEntityAction.CreateParameters.Parameters.Count > 0)
            {
                foreach (PelvevanParameter createValues in createEntityAction.CreateParameters.Parameters)
                {
                    if (usedVariableActionPairs.TryGetValue(createEntityAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(createValues.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(createEntityAction, ref usedVariableActionPairs, "CreateParameters");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                            createValues.Value = ChangeVariableNameInParameters(createValues.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the target identifier is scanned besides the meta lists.
        /// </summary>
        private void IsVariableInUse(DeleteEntityAction deleteEntityAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(deleteEntityAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(deleteEntityAction.TargetIdentifier.Value))
            {
                if (usedVariableActionPairs.TryGetValue(deleteEntityAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(deleteEntityAction.TargetIdentifier.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(deleteEntityAction, ref usedVariableActionPairs, "TargetIdentifier");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            deleteEntityAction.TargetIdentifier.Value = ChangeVariableNameInParameters(deleteEntityAction.TargetIdentifier.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Like the update-list check, this records the plural WhereConstraints label.
        /// </summary>
        private void IsVariableInUse(DeleteEntityListAction deleteEntityListAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(deleteEntityListAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (deleteEntityListAction.WhereConstraints.Constraint != null && deleteEntityListAction.WhereConstraints.Constraint.Count > 0)
            {
                foreach (ConstraintEditModel constraint in deleteEntityListAction.WhereConstraints.Constraint)
                {
                    if (usedVariableActionPairs.TryGetValue(deleteEntityListAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(constraint.PropertyValueParameter.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(deleteEntityListAction, ref usedVariableActionPairs, "WhereConstraints");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                constraint.PropertyValueParameter.Value = ChangeVariableNameInParameters(constraint.PropertyValueParameter.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Title and Message are checked separately, so one action can receive both labels and have
        /// both rewritten.
        /// </summary>
        private void IsVariableInUse(ConfirmAction confirmAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(confirmAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(confirmAction.Title.Value))
            {
                if (usedVariableActionPairs.TryGetValue(confirmAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(confirmAction.Title.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(confirmAction, ref usedVariableActionPairs, "Title");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            confirmAction.Title.Value = ChangeVariableNameInParameters(confirmAction.Title.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(confirmAction.Message.Value))
            {
                if (usedVariableActionPairs.TryGetValue(confirmAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(confirmAction.Message.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(confirmAction, ref usedVariableActionPairs, "Message");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            confirmAction.Message.Value = ChangeVariableNameInParameters(confirmAction.Message.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same Title and Message checks as for confirm actions.
        /// </summary>
        private void IsVariableInUse(AlertAction alertAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(alertAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(alertAction.Title.Value))
            {
                if (usedVariableActionPairs.TryGetValue(alertAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(alertAction.Title.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(alertAction, ref usedVariableActionPairs, "Title");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            alertAction.Title.Value = ChangeVariableNameInParameters(alertAction.Title.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(alertAction.Message.Value))
            {
                if (usedVariableActionPairs.TryGetValue(alertAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(alertAction.Message.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(alertAction, ref usedVariableActionPairs, "Message");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            alertAction.Message.Value = ChangeVariableNameInParameters(alertAction.Message.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same Title and Message checks as for confirm actions.
        /// </summary>
        private void IsVariableInUse(ToastAction toastAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(toastAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(toastAction.Title.Value))
            {
                if (usedVariableActionPairs.TryGetValue(toastAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(toastAction.Title.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(toastAction, ref usedVariableActionPairs, "Title");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            toastAction.Title.Value = ChangeVariableNameInParameters(toastAction.Title.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(toastAction.Message.Value))
            {
                if (usedVariableActionPairs.TryGetValue(toastAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(toastAction.Message.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(toastAction, ref usedVariableActionPairs, "Message");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            toastAction.Message.Value = ChangeVariableNameInParameters(toastAction.Message.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Delay actions are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(DelayAction delayAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(delayAction, variable, ref usedVariableActionPairs, newVariableName, false);
        }
        /// <summary>
        /// Navigation actions are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(NavigationAction navigationAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(navigationAction, variable, ref usedVariableActionPairs, newVariableName, false);
        }
        /// <summary>
        /// Every OR group that has a non-null Constraint list is scanned. Groups whose Constraint
        /// is null are skipped.
        /// </summary>
        private void IsVariableInUse(IfAction ifAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(ifAction, variable, ref usedVariableActionPairs, newVariableName, false);
            foreach (ConstraintsEditModel constraints in ifAction.OrConstraint)
            {
                if(constraints.Constraint is not null)
                {
                    foreach (ConstraintEditModel constraint in constraints.Constraint)
                    {
                        if (usedVariableActionPairs.TryGetValue(ifAction, out List<string> passingTypes))
                        {
                            if (IsVariableInActionParameters(constraint.PropertyValueParameter.Value, variable.Name, passingTypes))
                            {
                                // Every matching constraint in every group appends the same
                                // OrConstraint label, without saying which group it was in.
                                SetUsedInVariable(ifAction, ref usedVariableActionPairs, "OrConstraint");
                                if (!string.IsNullOrEmpty(newVariableName))
                                {
                                    constraint.PropertyValueParameter.Value = ChangeVariableNameInParameters(constraint.PropertyValueParameter.Value, variable.Name, newVariableName, passingTypes);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Only the file-name text is scanned for tokens, beyond the meta lists.
        /// </summary>
        private void IsVariableInUse(DownloadAction downloadAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(downloadAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (!string.IsNullOrEmpty(downloadAction.FileName.Value))
            {
                if (usedVariableActionPairs.TryGetValue(downloadAction, out List<string> passingTypes))
                {
                    if (IsVariableInActionParameters(downloadAction.FileName.Value, variable.Name, passingTypes))
                    {
                        SetUsedInVariable(downloadAction, ref usedVariableActionPairs, "FileName");
                        if (!string.IsNullOrEmpty(newVariableName))
                        {
                            downloadAction.FileName.Value = ChangeVariableNameInParameters(downloadAction.FileName.Value, variable.Name, newVariableName, passingTypes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each template parameter value is scanned and renamed in place.
        /// </summary>
        private void IsVariableInUse(ExportAction exportAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(exportAction, variable, ref usedVariableActionPairs, newVariableName, false);
            if (exportAction.TemplateParameters != null && exportAction.TemplateParameters.Parameters != null && exportAction.TemplateParameters.Parameters.Count > 0)
            {
                foreach (PelvevanParameter exportValues in exportAction.TemplateParameters.Parameters)
                {
                    if (usedVariableActionPairs.TryGetValue(exportAction, out List<string> passingTypes))
                    {
                        if (IsVariableInActionParameters(exportValues.Value, variable.Name, passingTypes))
                        {
                            SetUsedInVariable(exportAction, ref usedVariableActionPairs, "TemplateParameters");
                            if (!string.IsNullOrEmpty(newVariableName))
                            {
                                exportValues.Value = ChangeVariableNameInParameters(exportValues.Value, variable.Name, newVariableName, passingTypes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loops are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(LoopAction loopAction, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(loopAction, variable, ref usedVariableActionPairs, newVariableName, true);
        }
        /// <summary>
        /// Break nodes are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(BreakLoop breakLoop, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(breakLoop, variable, ref usedVariableActionPairs, newVariableName, false);
        }
        /// <summary>
        /// Continue nodes are checked only through their meta lists.
        /// </summary>
        private void IsVariableInUse(ContinueLoop continueLoop, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName)
        {
            VariableInUseBasicMetas(continueLoop, variable, ref usedVariableActionPairs, newVariableName, false);
        }

        /// <summary>
        /// Checks six meta lists in a fixed order and adds a label naming each list where the
        /// variable appears. These labels become the passingTypes later read by
        /// IsVariableInActionParameters. Example: a variable found in IncomingVariableMeta and
        /// OutgoingVariablesMeta yields the labels "IncomingVariableMeta" and
        /// "OutgoingVariablesMeta", which lets Parameter: tokens match.
        /// </summary>
        private void VariableInUseBasicMetas(IAction action, ActionVariableMeta variable, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string newVariableName, bool isOutgoingIndex)
        {
            // This runs before any token scan in the overloads, so an action that does not receive
            // the variable has no entry and its text is never searched.
            if (CheckVariableMetas(action, variable, action.IncomingCascadedVariablesMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "IncomingCascadedVariablesMeta");
            }
            if (CheckVariableMetas(action, variable, action.IncomingVariableMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "IncomingVariableMeta");
            }
            if (CheckVariableMetas(action, variable, action.IncomingIndexVariablesMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "IncomingIndexVariablesMeta");
            }
            if (CheckVariableMetas(action, variable, action.OutgoingCascadedVariablesMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "OutgoingCascadedVariablesMeta");
            }
            if (CheckVariableMetas(action, variable, action.OutgoingVariablesMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "OutgoingVariablesMeta");
            }
            if (CheckVariableMetas(action, variable, action.OutgoingIndexVariablesMeta, newVariableName))
            {
                SetUsedInVariable(action, ref usedVariableActionPairs, "OutgoingIndexVariablesMeta");
            }
        }
        /// <summary>
        /// Returns true when any entry matches both Name and SourceAction, compared with ==. The
        /// loop does not stop early, but the result is the same. The list is only read, and it must
        /// not be null.
        /// </summary>
        private bool CheckVariableMetas(IAction action, ActionVariableMeta variableMeta, List<ActionVariableMeta> variableMetaList, string newVariableName)
        {
            ActionVariableMeta newMeta = new ActionVariableMeta(action);
            ActionVariableMeta renameMeta = null;
            bool result = false;
            foreach (ActionVariableMeta variable in variableMetaList)
            {
                if (variable.Name == variableMeta.Name && variable.SourceAction == variableMeta.SourceAction)
                {
                    result = true;
                }

            }
            return result;
        }

        /// <summary>
        /// Creates the entry on first use; labels are appended without a duplicate check.
        /// </summary>
        private void SetUsedInVariable(IAction action, ref Dictionary<IAction, List<string>> usedVariableActionPairs, string value)
        {
            if (!usedVariableActionPairs.Keys.Contains(action))
            {
                usedVariableActionPairs.Add(action, new List<string>());
            }
            usedVariableActionPairs[action].Add(value);
        }
        /// <summary>
        /// Looks for $$...$$ tokens in a parameter value that contain the variable name and whose
        /// prefix (Cascaded:, Parameter:, Index:) matches a passing type already recorded for the
        /// action. A token counts only if the action receives the variable that way, so callers
        /// must have run VariableInUseBasicMetas first. The name must follow a colon and not be
        /// followed by another word character, so a longer name that contains it does not match.
        /// </summary>
        private bool IsVariableInActionParameters(string parameterValue, string variableName, List<string> passingTypes)
        {
            // The lazy .*? makes each match the shortest span between two $$ pairs. Example: "a
            // $$Parameter:X$$ b $$Index:Y$$" yields two tokens rather than one spanning both.
            Regex regex = new Regex("\\$\\$(.*?)\\$\\$");

            MatchCollection matchCollection = regex.Matches(parameterValue);
            foreach (var item in matchCollection)
            {
                // Example: for the variable "Name", the token "$$Parameter:Name$$" matches because
                // "$" is not a word character, while "$$Parameter:Name2$$" fails on the lookahead.
                if (Regex.IsMatch(item.ToString(), ":" + Regex.Escape(variableName) + "(?!\\w)"))
                {
                    // Prefixes are tried in the order Cascaded, Parameter, Index, and passing
                    // types are matched by substring; for example, "IncomingCascaded" matches the
                    // label "IncomingCascadedVariablesMeta".
                    if (item.ToString().Contains("Cascaded:") && passingTypes.Any(p => p.Contains("IncomingCascaded")))
                    {
                        return true;
                    }
                    if (item.ToString().Contains("Parameter:") && passingTypes.Any(p => p.Contains("IncomingVariable")))
                    {
                        return true;
                    }
                    if (item.ToString().Contains("Index:") && passingTypes.Any(p => p.Contains("IncomingIndex")))
                    {
                        return true;
                    }
                }

            }
            // Reached when no token both names the variable and has a prefix backed by a recorded
            // passing type.
            return false;
        }

        /// <summary>
        /// Uses the same token and prefix rules as IsVariableInActionParameters, then rewrites the
        /// name. Example: "Hello $$Parameter:Name$$!" with passing type IncomingVariableMeta,
        /// renaming Name to Title, gives "Hello $$Parameter:Title$$!".
        /// </summary>
        private string ChangeVariableNameInParameters(string parameterValue, string variableName, string newVariableName, List<string> passingTypes)
        {
            Regex regex = new Regex("\\$\\$(.*?)\\$\\$");
            // Assigned inside the loop when a qualifying token exists, which callers ensure by
            // running IsVariableInActionParameters on the same inputs first.
            string modifiedParameterValue = "";
            MatchCollection matchCollection = regex.Matches(parameterValue);
            foreach (var item in matchCollection)
            {
                if (Regex.IsMatch(item.ToString(), ":" + Regex.Escape(variableName) + "(?!\\w)"))
                {
                    if (item.ToString().Contains("Cascaded:") && passingTypes.Any(p => p.Contains("IncomingCascaded")))
                    {
                        modifiedParameterValue = parameterValue.Replace(item.ToString(), RenameInToken(item.ToString(), "Cascaded:", variableName, newVariableName));
                        // Stops after the first qualifying token. Replace still swaps every
                        // occurrence of that exact token text in the value, but a different token
                        // naming the same variable, for example with another prefix, is left as it
                        // was.
                        break;
                    }
                    if (item.ToString().Contains("Parameter:") && passingTypes.Any(p => p.Contains("IncomingVariable")))
                    {
                        modifiedParameterValue = parameterValue.Replace(item.ToString(), RenameInToken(item.ToString(), "Parameter:", variableName, newVariableName));
                        break;
                    }
                    if (item.ToString().Contains("Index:") && passingTypes.Any(p => p.Contains("IncomingIndex")))
                    {
                        modifiedParameterValue = parameterValue.Replace(item.ToString(), RenameInToken(item.ToString(), "Index:", variableName, newVariableName));
                        break;
                    }
                }
            }
            return modifiedParameterValue;
        }

        /// <summary>
        /// Rewrites only prefix plus name, using the same word-boundary lookahead as the matching.
        /// Because a match evaluator returns literal text, "$" characters in the new name are not
        /// read as substitution patterns. Example: ("$$Index:I$$", "Index:", "I", "J") gives
        /// "$$Index:J$$".
        /// </summary>
        private static string RenameInToken(string token, string prefix, string variableName, string newVariableName)
        {
            return Regex.Replace(token, Regex.Escape(prefix + variableName) + "(?!\\w)", m => prefix + newVariableName);
        }
        #endregion

    }

}
