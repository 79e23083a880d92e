/*
 * Renders one action as a card. Clicking the header opens the action's graph editor, or in select
 * mode reports the action to the parent, and a trash button starts deletion. OnParametersSet
 * caches the solution's controllers, business entities and dynamic menus so DeleteAction can
 * search them for references to a method action. When references exist, they are stored in fields
 * and shown in a modal dialog instead of the delete confirmation. Background actions cannot be
 * deleted while published or queued. The card never deletes anything itself: a confirmed delete
 * goes to OnActionDelete, and context-menu group changes are saved through the action service and
 * then announced through OnGroupChange.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.BusinessEntities;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanMenus;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Popups;
using System.Collections.Generic;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Components.Actions.MethodActions;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class MainActionsCardComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Random per-instance id placed on the outer div; the context menu targets it as "#" + id
        /// and uses it as its render key, so each card's menu attaches only to its own card.
        /// </summary>
        private string id = System.Guid.NewGuid().ToString();
        private bool sfswitch = false;

        [Inject]
        private SfDialogService dialogService { get; set; }
        [Inject]
        private IActionService actionService { get; set; }
        [Inject]
        private IActionEditService actionEditService { get; set; }
        [Inject]
        private IBusinessEntityEditService businessEES { get; set; }
        [Inject]
        private IPelvevanControllerEditService controllerEs { get; set; }
        [Inject]
        private IActionQueueService actionQueueService { get; set; }
        [Inject]
        private NavigationManager navManager { get; set; }


        /// <summary>
        /// When true, a header click raises OnSelectActinoClick instead of navigating to the graph
        /// editor.
        /// </summary>
        [Parameter]
        public bool IsSelectMode { get; set; } = false;

        [Parameter]
        public bool ShowDelete { get; set; } = true;

        /// <summary>
        /// The context menu is rendered only when this is true and the action is a MethodAction.
        /// </summary>
        [Parameter]
        public bool ShowContextMenu { get; set; }

        [Parameter]
        public IAction Action { get; set; }

        [CascadingParameter(Name = "SolutionConfigurations")]
        public SolutionConfigurations SolutionConfigurations { get; set; }

        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditorState { get; set; }

        [Parameter]
        public EventCallback<IAction> OnSelectActinoClick { get; set; }

        [Parameter]
        public EventCallback<IAction> OnActionDelete { get; set; }

        /// <summary>
        /// SBCList, BeList and SDM are refreshed in OnParametersSet and read by DeleteAction when
        /// it looks for places that reference a method action.
        /// </summary>
        public List<BusinessControllerEditModel> SBCList { get; set; }

        public List<BusinessEntityEditModel> BeList { get; set; }

        public PelvevanDynamicMenus SDM { get; set; }

        [Parameter]
        public EventCallback OnGroupChange { get; set; }


        /// <summary>
        /// Bound to the dialog's Visible. DeleteAction sets it true when references are found, and
        /// the close icon, Escape, OnClose and the Cancel button set it back to false.
        /// </summary>
        private bool methodDeletePopup = false;

        /// <summary>
        /// These reference collections feed MethodUsedByList in the dialog. DeleteAction replaces
        /// them on each method-action delete attempt, so they always show the latest check.
        /// </summary>
        private List<IAction> methodInActions = new List<IAction>();
        private Dictionary<string, List<string>> methodInSubcontrollers = new Dictionary<string, List<string>>();
        private List<string> methodIndDynamicMenus = new List<string>();
        private List<Pelvevan.Models.Dashboard.Grid.GridLayoutModel> methodInDashboards = new List<Pelvevan.Models.Dashboard.Grid.GridLayoutModel>();
        private Dictionary<string, List<string>> methodInBSE = new Dictionary<string, List<string>>();


        /// <summary>
        /// Blazor's diffing matches output by these sequence numbers, so each must stay fixed for
        /// its source position. Leave existing numbers unchanged when editing and give new nodes
        /// new numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", id);
            // Method actions also render the used-by popup component, which receives the action
            // itself.
            if (Action is MethodAction usedByAction)
            {
                builder.OpenComponent<MethodActionUsedByPopup>(2);
                builder.AddAttribute(3, "MethodAction", usedByAction);
                builder.CloseComponent();
            }
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-container");
            builder.AddAttribute(6, "id", Action.ActionId);
            builder.OpenElement(7, "div");
            // The header class includes the display name with spaces removed, so a display name of
            // "Method Action" gives "card-header MethodAction".
            builder.AddAttribute(8, "class", "card-header " + Action.DisplayName.Replace(" ", "").Trim());
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => NavigateToAction(Action)));
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "width: 170px;overflow: hidden;margin-right: 10px;");
            builder.AddContent(12, Action.Name);
            builder.CloseElement();
            if (ShowDelete)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "ms-auto");
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "class", "btn p-0");
                builder.AddAttribute(17, "title", "Delete " + Action.Name);
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteAction(Action)));
                // Keeps the delete click from bubbling up to the header, which would otherwise
                // also navigate to or select the action.
                builder.AddEventStopPropagationAttribute(19, "onclick", true);
                builder.AddMarkupContent(20, "<i class=\"fas fa-trash-alt text-danger\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(21, "\n        ");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-body");
            builder.OpenComponent<ActionCardIconListComponent>(24);
            builder.AddAttribute(25, "Action", Action);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ShowContextMenu && Action is MethodAction)
            {
                builder.OpenComponent<Syncfusion.Blazor.Navigations.SfContextMenu<Syncfusion.Blazor.Navigations.MenuItem>>(26);
                // Anchors the menu to this card's outer div through its generated id.
                builder.AddAttribute(27, "Target", "#" + id);
                builder.AddAttribute(28, "Items", GetMenuItems());
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<Syncfusion.Blazor.Navigations.MenuEvents<Syncfusion.Blazor.Navigations.MenuItem>>(30);
                    // Item selections go to selectedHandler, which acts only on ids beginning with
                    // "Group.".
                    menuBuilder.AddAttribute(31, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem>>(this, selectedHandler));
                    menuBuilder.CloseComponent();
                }));
                builder.SetKey(id);
                builder.CloseComponent();
            }

            // Modal shown only when a method action still has references. It lists where the
            // action is used and offers Cancel but no delete button.
            builder.OpenComponent<SfDialog>(32);
            builder.AddAttribute(33, "CloseOnEscape", true);
            builder.AddAttribute(34, "ShowCloseIcon", true);
            builder.AddAttribute(35, "IsModal", true);
            builder.AddAttribute(36, "Width", "700px");
            builder.AddAttribute(37, "Visible", methodDeletePopup);
            // Two-way binding keeps methodDeletePopup in sync when the dialog closes itself
            // through Escape or the close icon.
            builder.AddAttribute(38, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => methodDeletePopup = value));
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(40);
                dialogBuilder.AddAttribute(41, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(42, "<div>\n                Method Action Delete confirmation\n            </div>");
                }));
                dialogBuilder.AddAttribute(43, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(44, "div");
                    contentBuilder.AddAttribute(45, "class", "d-flex flex-column");
                    contentBuilder.OpenComponent<MethodUsedByList>(46);
                    contentBuilder.AddAttribute(47, "MethodInActions", methodInActions);
                    contentBuilder.AddAttribute(48, "MethodInBSE", methodInBSE);
                    contentBuilder.AddAttribute(49, "MethodInDashboards", methodInDashboards);
                    contentBuilder.AddAttribute(50, "MethodIndDynamicMenus", methodIndDynamicMenus);
                    contentBuilder.AddAttribute(51, "MethodInSubcontrollers", methodInSubcontrollers);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(52, "\n    ");
                dialogBuilder.OpenComponent<DialogEvents>(53);
                dialogBuilder.AddAttribute(54, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => methodDeletePopup = false));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(55, "\n    ");
                dialogBuilder.OpenComponent<DialogButtons>(56);
                dialogBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(58);
                    buttonsBuilder.AddAttribute(59, "IsPrimary", true);
                    buttonsBuilder.AddAttribute(60, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => methodDeletePopup = false));
                    buttonsBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(62, "Cancel");
                    }));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on every parameter update, so the reference search in DeleteAction uses the current
        /// solution. The SolutionConfigurations cascade must be present here because its Building
        /// section is read directly.
        /// </summary>
        protected override void OnParametersSet()
        {
            SBCList = controllerEs.GetControllersList(base.Solution);
            BeList = businessEES.GetList(base.Solution);
            SDM = SolutionConfigurations.Building.DynamicMenus;
        }
        private void NavigateToAction(IAction action)
        {
            // The select callback is started but not awaited, because this method is synchronous.
            if (IsSelectMode)
            {
                OnSelectActinoClick.InvokeAsync(action);
            }
            else
            {
                // Builds the editor route from the solution configuration id and the action id.
                // For example, configuration "s1" and action "a7" give "/grapheditor/s1/a7".
                navManager.NavigateTo("/grapheditor/" + Solution.Configuration.ID + "/" + action.ActionId);
            }
        }
        /// <summary>
        /// Runs the checks for the action's type first and asks for confirmation only if no check
        /// raised a message. The actual removal is left to the parent through OnActionDelete.
        /// </summary>
        private async Task DeleteAction(IAction action)
        {
            // Set when a blocking message or the references dialog has been shown; it suppresses
            // the confirmation prompt.
            var isAlert = false;
            if (action is MethodAction methodAction)
            {
                methodInActions = actionEditService.MethodActionUsedInActions(methodAction, SolutionConfigurations.Actions.ToList());
                methodInSubcontrollers = actionEditService.MethodActionUsedInSubcontrollers(methodAction, SBCList);
                methodIndDynamicMenus = actionEditService.MethodActionUsedInDynamicMenu(methodAction, SDM);
                methodInBSE = actionEditService.MethodActionUsedInBusinessProperty(methodAction, BeList);
                methodInDashboards = actionEditService.MethodActionUsedInDashboards(Solution, methodAction);

                // The dictionaries count their keys, not the listed items. If the method is used
                // only in one dashboard, the sum is 0+0+0+0+1 = 1, so the references dialog opens
                // and deletion stops.
                if (methodInActions.Count + methodInSubcontrollers.Count + methodIndDynamicMenus.Count + methodInBSE.Count+ methodInDashboards.Count > 0)
                {
                    methodDeletePopup = true;
                    isAlert = true;
                }
            }
            else if (action is BackgroundAction bgAction)
            {
                // Running actions are looked up by the background action's Name, not its ActionId.
                var queueActions = actionQueueService.InQueueActions;
                // Published takes precedence, so a published action that is also queued shows only
                // the published message.
                if (bgAction.Published)
                {
                    await dialogService.AlertAsync("This action cannot be deleted because it is published");
                    isAlert = true;
                }
                else if (queueActions.Count > 0 && queueActions.ContainsKey(bgAction.Name))
                {
                    await dialogService.AlertAsync("This action cannot be deleted because This action is running");
                    isAlert = true;
                }
            }
            if (!isAlert)
            {
                // Reached for unreferenced method actions, for unpublished and unqueued background
                // actions, and for any other action type.
                var confirmed = await dialogService.ConfirmAsync("Do you want to delete action ?", "Delete Action Confirmation", new DialogOptions
                {
                    PrimaryButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Delete"
                    },
                    CancelButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Cancel"
                    }
                });
                if (confirmed)
                {
                    // Awaited so the parent's deletion finishes before this handler completes.
                    await OnActionDelete.InvokeAsync(action);
                }
            }
        }



        /// <summary>
        /// Menu ids encode the target group after the "Group." prefix, as built by GetMenuItems.
        /// The parent "Group By" item has no such prefix and is ignored.
        /// </summary>
        private async Task selectedHandler(Syncfusion.Blazor.Navigations.MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem> args)
        {

            var Id = args.Item.Id;
            // Checked before the general prefix branch because "Group.NewGroup" also starts with
            // "Group.".
            if (Id == "Group.NewGroup")
            {

                var res = await dialogService.PromptAsync("What is the Group Name", null, new Syncfusion.Blazor.Popups.DialogOptions()
                {

                    PrimaryButtonOptions = new Syncfusion.Blazor.Popups.DialogButtonOptions()
                    {
                        Content = "Move to the group",
                        IconCss = "fas fa-layer-group"
                    }
                });
                // A cancelled prompt (null) or a blank answer changes nothing, and the name is
                // saved trimmed, so "  Sales " becomes "Sales".
                if (res != null && res.Trim().Length > 0)
                {
                    if (Action is MethodAction methodAction)
                    {
                        methodAction.GroupName = res.Trim();
                        // Saves the action before notifying the parent, so a parent that reloads
                        // on OnGroupChange sees the new group.
                        await actionService.SaveAction(Solution, Action);
                        await OnGroupChange.InvokeAsync();
                    }
                }
            }
            else if (Id.StartsWith("Group."))
            {
                // A limit of 2 splits only at the first dot. "Group.Sales.EU" gives ["Group",
                // "Sales.EU"], keeping dotted names whole, and the Ungroup id "Group." gives an
                // empty second part, which clears GroupName.
                var split = Id.Split(".", 2);
                if (Action is MethodAction methodAction)
                {
                    methodAction.GroupName = split[1];
                    await actionService.SaveAction(Solution, Action);
                    await OnGroupChange.InvokeAsync();
                }
            }

        }

        /// <summary>
        /// Builds one "Group By" submenu: New Group first, then each existing group the action is
        /// not already in, then Ungroup. Non-method actions get an empty list.
        /// </summary>
        private List<Syncfusion.Blazor.Navigations.MenuItem> GetMenuItems()
        {
            var items = new List<Syncfusion.Blazor.Navigations.MenuItem>();
            if (Action is MethodAction methodAction)
            {
                var groups = actionService.GetMethodActionsGroupList(Solution);
                var groupsItem = new Syncfusion.Blazor.Navigations.MenuItem()
                {
                    Text = "Group By",
                    Id = "Group By"

                };
                groupsItem.Items = new List<Syncfusion.Blazor.Navigations.MenuItem>();
                groupsItem.Items.Add(new Syncfusion.Blazor.Navigations.MenuItem
                {
                    Id = $"Group.NewGroup" ,
                    Text = "New Group"
                });
                foreach (var group in groups)
                {
                    // Blank group names and the action's current group are skipped, so choosing a
                    // listed group always moves the action somewhere new.
                    if (!string.IsNullOrWhiteSpace(group) && methodAction.GroupName != group)
                    {
                        groupsItem.Items.Add(new Syncfusion.Blazor.Navigations.MenuItem
                        {
                            Id = $"Group.{group}",
                            Text = group
                        });
                    }
                }
                // Its id has nothing after the prefix, so selectedHandler sets GroupName to an
                // empty string.
                groupsItem.Items.Add(new Syncfusion.Blazor.Navigations.MenuItem
                {
                    Id = $"Group.",
                    Text = "Ungroup"
                });
                items.Add(groupsItem);
            }
            return items;
        }
    }
}
