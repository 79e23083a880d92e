/*
 * Renders a collapsible panel of actions grouped under headings, with a header that shows the
 * title and action count, an Add New button, a search box and a collapse chevron. OnParametersSet
 * wraps each incoming action in a SelectableActionListItem and asks the action service for the
 * group names. BuildRenderTree then loops over those groups and calls GetActionList to pick the
 * actions in each group that also match the search text. Collapse state and search text are held
 * in private fields, so changing either re-renders and re-filters the cards. Card components send
 * deletes back to the parent through OnActionDelete, and send group changes into Regroup, which
 * refreshes the group list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Models.Actions;
using Pelvevan.Models.ViewModels;
using Pelvevan.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public partial class ActionDetailsComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Used three ways: as the visible title, as a CSS class with its spaces removed, and by
        /// AddNewAction, which picks the editor route by substring.
        /// </summary>
        [Parameter]
        public string MainActionHeader { get; set; }
        [Parameter]
        public List<IAction> Actions { get; set; }
        [Parameter]
        public EventCallback<IAction> OnActionDelete { get; set; }
        /// <summary>
        /// When true and there are no actions, nothing is rendered. When false, the panel still
        /// shows, with a "There is no Action" message in its body.
        /// </summary>
        [Parameter]
        public bool HideEmptyActions { get; set; } = false;
        /// <summary>
        /// Flipped on each header click. When true, the body's class becomes "collapsed" and the
        /// chevron points down.
        /// </summary>
        private bool toggleCollapse = false;
        private bool showDefault = false;
        /// <summary>
        /// Bound two-way to the search box. GetActionList trims and lowercases it before matching
        /// names, and an empty value turns the filter off.
        /// </summary>
        private string searchAction = "";

        /// <summary>
        /// Rebuilt from Actions in OnParametersSet. Rendering uses it only to choose between the
        /// groups and the empty message, while GetActionList loops over it.
        /// </summary>
        private List<SelectableActionListItem> ActionModelList;
        /// <summary>
        /// Each entry's StringValue is the key passed to GetActionList, and its Text is the heading
        /// shown.
        /// </summary>
        private List<PelvevanComboBoxModel> ActionGroupList;

        [Inject] private IActionService actionService { get; set; }
        [Inject] private IActionTemplateService actionTempService { get; set; }
        [Inject]
        private NavigationManager navManager { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        // && binds tighter than ||, so this reads as "not hiding, or Actions is non-null and
        // non-empty". For example, HideEmptyActions true with an empty list gives false, and
        // nothing renders.
        if (!this.HideEmptyActions || this.Actions != null && this.Actions.Count > 0)
        {
          __builder.OpenElement(0, "div");
          __builder.AddAttribute(1, "class", "action-type-container");
          __builder.OpenElement(2, "div");
          // For example, the header "User Actions" yields the class "action-component-header
          // UserActions".
          __builder.AddAttribute(3, "class", "action-component-header " + this.MainActionHeader.Replace(" ", "").Trim());
          __builder.OpenElement(4, "div");
          __builder.AddAttribute(5, "class", "d-flex justify-content-center align-items-center");
          __builder.AddAttribute(6, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => this.toggleCollapse = !this.toggleCollapse));
          __builder.OpenElement(7, "div");
          __builder.AddAttribute(8, "class", "header-name-container");
          // A null list counts as 0, so the header reads e.g. "User Actions ( 0 )".
          __builder.AddContent(9, string.Format("{0} ( {1} )", this.MainActionHeader, this.Actions?.Count ?? 0));
          __builder.CloseElement();
          __builder.AddMarkupContent(10, "\n                ");
          __builder.OpenElement(11, "div");
          __builder.AddAttribute(12, "class", "ms-3 me-auto");
          __builder.OpenElement(13, "button");
          __builder.AddAttribute(14, "class", "btn btn-sm btn-primary");
          __builder.AddAttribute(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(this.AddNewAction)));
          // Stopping propagation keeps a click on Add New from also reaching the header div's
          // handler and toggling the collapse.
          Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 16, "onclick", true);
          __builder.AddMarkupContent(17, "\n                        Add New\n                        <i class=\"fas fa-plus\"></i>");
          __builder.CloseElement();
          __builder.CloseElement();
          __builder.AddMarkupContent(18, "\n                ");
          __builder.OpenElement(19, "div");
          __builder.AddAttribute(20, "class", "d-flex justify-content-center align-items-center me-3");
          // This wrapper stops clicks in the search box from bubbling up to the header, so typing
          // or focusing there does not collapse the panel.
          Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 21, "onclick", true);
          __builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(22);
          __builder.AddComponentParameter(23, "Placeholder", "Search");
          __builder.AddComponentParameter(24, "Value", this.searchAction);
          // Each new value is written to searchAction, and the re-render that follows re-runs
          // GetActionList with the new filter.
          __builder.AddComponentParameter(25, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => this.searchAction = __value, this.searchAction)));
          __builder.AddComponentParameter(26, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>(() => this.searchAction));
          __builder.CloseComponent();
          __builder.CloseElement();
          __builder.AddMarkupContent(27, "\n                ");
          __builder.OpenElement(28, "div");
          __builder.AddAttribute(29, "class", "d-flex justify-content-center align-items-center");
          __builder.OpenElement(30, "i");
          __builder.AddAttribute(31, "class", "fas fa-xs mr-4 " + (this.toggleCollapse ? "fa-chevron-down" : "fa-chevron-up"));
          __builder.CloseElement();
          __builder.CloseElement();
          __builder.CloseElement();
          __builder.CloseElement();
          __builder.AddMarkupContent(32, "\n        ");
          __builder.OpenElement(33, "div");
          __builder.AddAttribute(34, "class", this.toggleCollapse ? "collapsed" : "action-component-body");
          // This tests ActionModelList rather than the group list, so the groups render only when
          // at least one action exists.
          if (this.ActionModelList != null && this.ActionModelList.Count > 0)
          {
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "action-grouping");
            foreach (PelvevanComboBoxModel actionGroup in this.ActionGroupList)
            {
              __builder.OpenElement(37, "div");
              // Groups with no matching actions are hidden with d-none instead of being left out,
              // so an active search can hide whole groups.
              __builder.AddAttribute(38, "class", "action-group-header " + (this.GetActionList(actionGroup.StringValue).Count == 0 ? "d-none" : ""));
              __builder.OpenElement(39, "span");
              // The "header" class is added only when the group has text.
              __builder.AddAttribute(40, "class", (string.IsNullOrEmpty(actionGroup.Text) ? "" : "header") + " ms-3");
              __builder.AddAttribute(41, "style", "font-style:italic;");
              __builder.AddContent(42, actionGroup.Text);
              __builder.CloseElement();
              __builder.CloseElement();
              __builder.AddMarkupContent(43, "\n                        ");
              __builder.OpenElement(44, "div");
              __builder.AddAttribute(45, "class", "action-cards-container " + (this.GetActionList(actionGroup.StringValue).Count == 0 ? "d-none" : "") + " ");
              foreach (SelectableActionListItem actionItem in this.GetActionList(actionGroup.StringValue))
              {
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "d-flex");
                __builder.OpenComponent<MainActionsCardComponent>(48);
                __builder.AddComponentParameter(49, "ShowContextMenu", true);
                __builder.AddComponentParameter(50, "Action", actionItem.Action);
                // A card's delete is passed straight to the parent. This component's own list is
                // rebuilt only when parameters are set again.
                __builder.AddComponentParameter(51, "OnActionDelete", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<IAction>(this, new Func<IAction, Task>(action => this.OnActionDelete.InvokeAsync(action))));
                __builder.AddComponentParameter(52, "IsSelectMode", false);
                // A card's selection click toggles the IsSelected flag on the matching wrapper.
                __builder.AddComponentParameter(53, "OnSelectActinoClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<IAction>(this, new Action<IAction>(this.OnActionCheckSelected)));
                // A card's group change triggers Regroup, which re-reads the group names from the
                // same Actions list.
                __builder.AddComponentParameter(54, "OnGroupChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new Func<Task>(this.Regroup)));
                __builder.CloseComponent();
                __builder.CloseElement();
              }
              __builder.CloseElement();
            }
            __builder.CloseElement();
          }
          else
            __builder.AddMarkupContent(55, "<div class=\"d-flex justify-content-center align-items-center p-3\"><p>There is no Action</p></div>");
          __builder.CloseElement();
          __builder.CloseElement();
        }
        }

        /// <summary>
        /// Runs each time parameters are set, so every selection flag is reset to false.
        /// searchAction is left as it was, so the current filter still applies.
        /// </summary>
        protected override void OnParametersSet()
        {
            this.ActionModelList = new List<SelectableActionListItem>();
            this.showDefault = false;

            if (this.Actions != null && this.Actions.Count > 0)
            {
                foreach (var item in this.Actions)
                {
                    this.ActionModelList.Add(new SelectableActionListItem
                    {
                        Action = item,
                        IsSelected = false
                    });
                }
            }

            // The group names come from the service using Actions as given, even when it is null
            // or empty.
            ActionGroupList = actionService.GetActionsGroupNames(this.Actions);
        }

        /// <summary>
        /// Only the group list is recomputed. ActionModelList is left untouched, so selection flags
        /// survive a regroup.
        /// </summary>
        private async Task Regroup()
        {
            ActionGroupList = actionService.GetActionsGroupNames(this.Actions);
        }

        /// <summary>
        /// Returns the wrappers whose group key equals groupName. An empty groupName also collects
        /// actions whose key is null or empty. User and event actions are keyed by TargetController
        /// and starting actions by GroupName, and any other action type is never returned. When
        /// searchAction is set, the name must also contain the trimmed text, ignoring case.
        /// Example: with search " Save " and groupName "Orders", a user action named "SaveForm"
        /// whose TargetController is "Orders" matches.
        /// </summary>
        private List<SelectableActionListItem> GetActionList(string groupName)
        {
            var actions = new List<SelectableActionListItem>();

            foreach (var action in this.ActionModelList)
            {
                // The type checks run in order. An action that matches UserAction is keyed by
                // TargetController even if it also implements IStartingAction.
                if (action.Action is UserAction userAction)
                {
                    if (string.IsNullOrEmpty(searchAction))
                    {
                        if (userAction.TargetController == groupName || (groupName == "" && string.IsNullOrEmpty(userAction.TargetController)))
                        {
                            actions.Add(action);
                        }
                    }
                    else
                    {
                        if ((userAction.TargetController == groupName || (groupName == "" && string.IsNullOrEmpty(userAction.TargetController))) && action.Action.Name.ToLower().Contains(searchAction.Trim().ToLower()))
                        {
                            actions.Add(action);
                        }
                    }

                }
                else if (action.Action is EventAction eventAction)
                {
                    if (string.IsNullOrEmpty(searchAction))
                    {
                        if (eventAction.TargetController == groupName || (groupName == "" && string.IsNullOrEmpty(eventAction.TargetController)))
                        {
                            actions.Add(action);
                        }
                    }
                    else
                    {
                        if ((eventAction.TargetController == groupName || (groupName == "" && string.IsNullOrEmpty(eventAction.TargetController))) && action.Action.Name.ToLower().Contains(searchAction.Trim().ToLower()))
                        {
                            actions.Add(action);
                        }
                    }
                }
                else if (action.Action is IStartingAction backAction)
                {
                    if (string.IsNullOrEmpty(searchAction))
                    {
                        if (backAction.GroupName == groupName || (groupName == "" && string.IsNullOrEmpty(backAction.GroupName)))
                        {
                            actions.Add(action);
                        }
                    }
                    else
                    {
                        if ((backAction.GroupName == groupName || (groupName == "" && string.IsNullOrEmpty(backAction.GroupName))) && action.Action.Name.ToLower().Contains(searchAction.Trim().ToLower()))
                        {
                            actions.Add(action);
                        }
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// Finds the first wrapper holding this same action instance and flips its selection flag.
        /// </summary>
        private void OnActionCheckSelected(IAction action)
        {
            var comp = ActionModelList.FirstOrDefault(a => a.Action == action);
            comp.IsSelected = !comp.IsSelected;
        }

        /// <summary>
        /// Picks the editor route from the first word found in the header, checking User, Event,
        /// Method and Background in that order. The check is case-sensitive. Example: header "User
        /// Actions" with configuration ID 7 navigates to "grapheditor/7/UserAction". A header
        /// containing none of these words does nothing.
        /// </summary>
        private void AddNewAction()
        {
            if (this.MainActionHeader.Contains("User"))
            {
                navManager.NavigateTo("grapheditor/" + this.Solution.Configuration.ID + "/UserAction");
            }
            else if (this.MainActionHeader.Contains("Event"))
            {
                navManager.NavigateTo("grapheditor/" + this.Solution.Configuration.ID + "/EventAction");
            }
            else if (this.MainActionHeader.Contains("Method"))
            {
                navManager.NavigateTo("grapheditor/" + this.Solution.Configuration.ID + "/MethodAction");
            }
            else if (this.MainActionHeader.Contains("Background"))
            {
                navManager.NavigateTo("grapheditor/" + this.Solution.Configuration.ID + "/BackgroundAction");
            }
        }

        /// <summary>
        /// Pairs each action with a selection flag local to this panel, so toggling selection does
        /// not change the IAction itself.
        /// </summary>
        private class SelectableActionListItem
        {
            public IAction Action { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
