/*
 * Renders the right-click menu for one node of an action graph editor, plus a modal that lists
 * where that node's variables are used before it can be deleted. The menu items are rebuilt from
 * the node's links on each render, and a selection is passed to the cascaded NodeGraphEditState.
 * The component subscribes to that state's OnContextMenuOpen, and OnOpen broadcasts this node's
 * id, so opening one node's menu closes the menus of other nodes. The subscription is tracked in a
 * field so that it can move when the cascaded state changes and be released on Dispose. On delete,
 * CheckVariableInUse fills usedVariableInfo, and DeleteConfirmation then either shows the dialog
 * or removes the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionContextMenu : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// The node this menu serves. Its Id is used as the DOM target and is compared against
        /// broadcast ids. Several methods also cast it to IAction or IDoubleExitAction.
        /// </summary>
        [Parameter]
        public INodeGraph NodeGraph { get; set; }

        /// <summary>
        /// When DebugMode is true, the context menu is not rendered at all; only the dialog markup
        /// is emitted.
        /// </summary>
        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler ActionDebugHandler { get; set; }

        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditState { get; set; }

        /// <summary>
        /// Rebuilt on every delete check from the action's outgoing variable metadata.
        /// </summary>
        private List<ActionVariableMeta> incomingMeta;
        /// <summary>
        /// Bound to the dialog's Visible parameter. DeleteConfirmation sets it, and the buttons,
        /// the dialog's close event and GoToAction clear it.
        /// </summary>
        private bool showConfirmation = false;
        /// <summary>
        /// Holds one entry per variable that has at least one usage. It is replaced, not appended
        /// to, on each check.
        /// </summary>
        private List<VariableInfo> usedVariableInfo;
        /// <summary>
        /// Assigned only when the menu is rendered, which means only outside debug mode.
        /// </summary>
        private SfContextMenu<MenuItem> contextMenu;
        /// <summary>
        /// Remembers the exact instance that holds HandleContextMenuOpen, so the handler is removed
        /// from that instance even after the cascaded value has been replaced.
        /// </summary>
        private NodeGraphEditState subscribedNodeGraphEditState;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!ActionDebugHandler.DebugMode)
            {
                builder.OpenComponent<SfContextMenu<MenuItem>>(0);
                // The menu attaches to the element whose id equals the node id. For example, a
                // node with Id "n1" gives the selector "#n1".
                builder.AddComponentParameter(1, "Target", "#" + NodeGraph.Id);
                // Rebuilt on each render, so Remove Child, Remove Parent and the loop entries
                // follow the graph's current links.
                builder.AddComponentParameter(2, "Items", GetMenuItems());
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<MenuEvents<MenuItem>>(4);
                    menuBuilder.AddComponentParameter(5, "ItemSelected",
                        EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, selectedHandler));
                    menuBuilder.AddComponentParameter(6, "OnOpen",
                        EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs<MenuItem>>(this, OnOpen));
                    menuBuilder.CloseComponent();
                }));
                // The captured reference lets HandleContextMenuOpen close this menu from outside a
                // menu event.
                builder.AddComponentReferenceCapture(7, value => contextMenu = (SfContextMenu<MenuItem>)value);
                builder.CloseComponent();
            }

            builder.OpenComponent<SfDialog>(8);
            builder.AddComponentParameter(9, "AllowDragging", true);
            builder.AddComponentParameter(10, "CloseOnEscape", true);
            builder.AddComponentParameter(11, "IsModal", true);
            builder.AddComponentParameter(12, "ShowCloseIcon", true);
            builder.AddComponentParameter(13, "Width", "600px");
            builder.AddComponentParameter(14, "Visible", showConfirmation);
            builder.AddComponentParameter(15, "VisibleChanged",
                EventCallback.Factory.Create<bool>(this, (bool value) => showConfirmation = value));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(17);
                dialogBuilder.AddAttribute(18, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(19, "Delete Confirmation");
                }));
                dialogBuilder.AddAttribute(20, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddMarkupContent(21, "<div style=\"font-size:large\">To delete this Variable you should delete all Variable instances that used in other Actions !</div>");
                    contentBuilder.AddMarkupContent(22, "<div style=\"font-size:large;margin-top:1rem;\">List of variables used in Actions</div>");
                    contentBuilder.OpenElement(23, "div");
                    contentBuilder.AddAttribute(24, "class", "mt-3");
                    contentBuilder.OpenElement(25, "ol");
                    // Each listed variable becomes a bold name followed by a nested list with one
                    // row per action and property that use it.
                    foreach (VariableInfo variable in usedVariableInfo)
                    {
                        contentBuilder.OpenElement(26, "li");
                        contentBuilder.OpenElement(27, "b");
                        contentBuilder.AddContent(28, variable.ActionVariableName);
                        contentBuilder.AddContent(29, " :");
                        contentBuilder.CloseElement();
                        contentBuilder.OpenElement(31, "ul");
                        foreach (VariableINUseInfo item in variable.InUsedVariableInfos)
                        {
                            contentBuilder.OpenElement(32, "li");
                            contentBuilder.OpenElement(33, "div");
                            contentBuilder.AddAttribute(34, "class", "d-flex justify-content-between");
                            contentBuilder.OpenElement(35, "div");
                            contentBuilder.AddContent(36, "Use in ");
                            contentBuilder.OpenElement(37, "b");
                            contentBuilder.AddContent(38, item.ActionName);
                            contentBuilder.CloseElement();
                            contentBuilder.AddContent(39, " Action . Property in Used : ");
                            contentBuilder.OpenElement(40, "i");
                            contentBuilder.AddContent(41, item.PropertyName);
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.OpenElement(43, "div");
                            contentBuilder.AddAttribute(44, "title", "Go to " + item.ActionName + " Action");
                            contentBuilder.AddAttribute(45, "style", "cursor:pointer;");
                            contentBuilder.OpenElement(46, "i");
                            contentBuilder.AddAttribute(47, "class", "fas fa-sign-out-alt text-warning");
                            contentBuilder.AddAttribute(48, "onclick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(item.ActionId)));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                        }
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(50);
                dialogBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(52);
                    buttonsBuilder.AddComponentParameter(53, "IsPrimary", true);
                    // Clicking this button only hides the dialog by clearing showConfirmation.
                    buttonsBuilder.AddComponentParameter(54, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => showConfirmation = false));
                    buttonsBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(56, "Delete");
                    }));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(58);
                    buttonsBuilder.AddComponentParameter(59, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => showConfirmation = false));
                    buttonsBuilder.AddAttribute(60, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(61, "Close");
                    }));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogEvents>(63);
                dialogBuilder.AddComponentParameter(64, "OnClose",
                    EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, () => showConfirmation = false));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            SubscribeToNodeGraphEditState();
        }

        protected override void OnParametersSet()
        {
            // This is a reference comparison. It only re-subscribes when a different
            // NodeGraphEditState instance is cascaded, which avoids attaching the handler twice.
            if (subscribedNodeGraphEditState != NodeGraphEditState)
            {
                UnsubscribeFromNodeGraphEditState();
                SubscribeToNodeGraphEditState();
            }
        }

        private void SubscribeToNodeGraphEditState()
        {
            // With no state there is nothing to hook, and subscribedNodeGraphEditState keeps its
            // previous value.
            if (NodeGraphEditState == null) return;

            NodeGraphEditState.OnContextMenuOpen += HandleContextMenuOpen;
            subscribedNodeGraphEditState = NodeGraphEditState;
        }

        private void UnsubscribeFromNodeGraphEditState()
        {
            if (subscribedNodeGraphEditState == null) return;

            subscribedNodeGraphEditState.OnContextMenuOpen -= HandleContextMenuOpen;
            subscribedNodeGraphEditState = null;
        }

        private void HandleContextMenuOpen(string id)
        {
            // Every subscribed menu receives the broadcast. Only menus of other nodes close, so
            // the menu that announced itself stays open.
            if (id != NodeGraph.Id)
                contextMenu.Close();
        }

        public void Dispose()
        {
            UnsubscribeFromNodeGraphEditState();
        }

        private List<MenuItem> GetMenuItems()
        {
            // Order of entries: Edit, then the node name as a label with Id "None", which no case
            // in selectedHandler handles, then the conditional entries.
            List<MenuItem> menuItems = new() { new MenuItem() { Id = "Edit", Text = "Edit" } };
            menuItems.Add(new MenuItem() { Id = "None", Text = NodeGraph.Name });
            // Starting actions get neither Delete nor Remove Parent.
            if (NodeGraph is not IStartingAction)
                menuItems.Add(new MenuItem() { Id = "Delete", Text = "Delete" });

            if (NodeGraph.ChildGraph != null)
                menuItems.Add(new MenuItem() { Id = "RemoveChild", Text = "Remove Child" });

            // The entry appears only for a double-exit node whose second branch is set.
            if (NodeGraph is IDoubleExitAction doubleExitAction && doubleExitAction.SecondAction is not null)
                menuItems.Add(new MenuItem() { Id = "RemoveSecondChild", Text = "Remove Second Child" });

            if (NodeGraph is not IStartingAction)
                if (NodeGraph.Parent is not null)
                    menuItems.Add(new MenuItem() { Id = "RemoveParent", Text = "Remove Parent" });

            // The node is used as an IAction here. GetLoopsInChain fills the list passed by ref,
            // and each loop found adds one entry, all of them sharing the Id "loopAction".
            IAction action = NodeGraph as IAction;
            List<LoopAction> loopActions = new List<LoopAction>();
            action.GetLoopsInChain(ref loopActions);

            foreach (LoopAction loopAction in loopActions)
            {
                menuItems.Add(new MenuItem() { Id = "loopAction", Text = loopAction.Name });
            }

            return menuItems;
        }

        private async Task selectedHandler(MenuEventArgs<MenuItem> args)
        {
            // Dispatch is by menu item Id. Ids with no matching case, such as "None" and
            // "loopAction", do nothing.
            switch (args.Item.Id)
            {
                case "Edit":
                    NodeGraphEditState.InvokeEdit(NodeGraph.Id);
                    break;
                case "Delete":
                    DeleteConfirmation();
                    break;
                case "RemoveChild":
                    NodeGraphEditState.RemoveChild(NodeGraph, NodeGraph.ChildGraph);
                    break;
                case "RemoveSecondChild":
                    IDoubleExitAction doubleExitAction = (IDoubleExitAction)NodeGraph;
                    // The second branch is removed through the same RemoveChild call as the first
                    // child, after a cast to INodeGraph.
                    NodeGraphEditState.RemoveChild(NodeGraph, doubleExitAction.SecondAction as INodeGraph);
                    break;
                case "RemoveParent":
                    // Removing the parent is expressed as detaching this node from its parent's
                    // children.
                    NodeGraphEditState.RemoveChild(NodeGraph.Parent, NodeGraph);
                    break;
            }
        }

        /// <summary>
        /// Raised when the menu opens. The broadcast goes through the shared state to
        /// HandleContextMenuOpen in every subscribed menu.
        /// </summary>
        private async Task OnOpen()
        {
            //Stating edit state on node graph for where the edit state process is happening.
            NodeGraphEditState.InvokeContextMenuOpen(NodeGraph.Id);
        }

        private void DeleteConfirmation()
        {
            // Must run first, because it fills usedVariableInfo, which both decides the branch
            // below and supplies the dialog's list.
            CheckVariableInUse();

            // Removes the action immediately only when none of its variables is referenced.
            // Otherwise the dialog is shown and no removal happens.
            if (usedVariableInfo != null && usedVariableInfo.Count > 0)
                showConfirmation = true;
            else
                NodeGraphEditState.RemoveAction((IAction)NodeGraph);
            // Triggers a re-render so the dialog receives the new Visible value or the graph shows
            // the removal.
            StateHasChanged();
        }

        private void CheckVariableInUse()
        {
            IAction action = (IAction)NodeGraph;
            // Gathers cascaded, index and plain outgoing variables into one list. For example, one
            // cascaded and two plain variables give three entries to check.
            incomingMeta = action.OutgoingCascadedVariablesMeta
                .Concat(action.OutgoingIndexVariablesMeta)
                .Concat(action.OutgoingVariablesMeta)
                .ToList();

            List<VariableInUseLog> variableInUseLogs = new();

            usedVariableInfo = new List<VariableInfo>();
            foreach (var meta in incomingMeta)
            {
                // Each variable is searched for twice, by name and by ID, and both result sets are
                // concatenated. A variable found once by name and once by ID therefore produces
                // two usage rows.
                variableInUseLogs = action.VariableNameIsInUse(meta.VariableName, null)
                    .Concat(action.VariableIdInUse(meta.ID))
                    .ToList();

                // Variables with no usage are skipped, so an action whose variables are all unused
                // yields an empty list.
                if (variableInUseLogs.Count > 0)
                {
                    //First one.
                    usedVariableInfo.Add(new VariableInfo()
                    {
                        ActionVariableName = meta.Name,
                        InUsedVariableInfos = new()
                    });

                    foreach (var log in variableInUseLogs)
                    {
                        // Last() is the entry added just above, so every log row for this variable
                        // is attached to it.
                        usedVariableInfo.Last().InUsedVariableInfos.Add(new VariableINUseInfo()
                        {
                            ActionName = log.Action.Name,
                            PropertyName = log.PropertyName,
                            ActionId = log.Action.ActionId
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Hides the dialog before opening the referenced action's edit popup, so the two do not
        /// stack.
        /// </summary>
        private void GoToAction(string actionId)
        {
            showConfirmation = false;
            NodeGraphEditState.OpenActionEditPopup(actionId, false);
            StateHasChanged();
        }

        /// <summary>
        /// Dialog model for one variable: its display name and where it is used.
        /// </summary>
        private class VariableInfo
        {
            public string ActionVariableName { get; set; }
            public List<VariableINUseInfo> InUsedVariableInfos { get; set; }
        }

        /// <summary>
        /// One usage row, holding the ActionId needed by GoToAction.
        /// </summary>
        private class VariableINUseInfo
        {
            public string ActionName { get; set; }
            public string PropertyName { get; set; }
            public string ActionId { get; set; }
        }
    }
}
