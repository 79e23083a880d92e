/*
 * Shows the actions as a checkbox table grouped under header types, so the user can pick a subset,
 * and keeps the methods used by picked actions selected and locked. OnParametersSet rebuilds the
 * header models and asks the action edit service which method actions each action uses, storing
 * them in UsedInMethods. Rendering groups AllActionModels by header through GetActions. Clicks go
 * through ActionCheckChange or SelectAllCheck, which call CheckCascadedMethodAction to lock used
 * methods and, on unchecking, unlock them unless CheckForDisable finds another selected caller.
 * Selection is written onto the passed-in SelectableActionModel objects.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionSelectionTableComponent : PelvevanSolutionComponentBase
    {
        #region Services
        [Inject]
        private IActionEditService actionEditService { get; set; }
        #endregion
        #region Props
        /// <summary>
        /// Holds one entry per MainActionTypeList item and is rebuilt on every OnParametersSet, so
        /// header checkboxes reset to unchecked whenever parameters arrive.
        /// </summary>
        private List<ActionHeaderModel> actionHeaderModels = new List<ActionHeaderModel>();

        /// <summary>
        /// State of the top Select All box; a header-level change clears it, while single-row
        /// clicks leave it as is.
        /// </summary>
        private bool selectAll = false;

        private class ActionHeaderModel
        {
            public string ActionHeader { get; set; }
            public bool IsSelected { get; set; }
        }
        /// <summary>
        /// Header texts, matched by keyword in GetActions. This must be non-null whenever
        /// AllActionModels is, because GetActionHeader enumerates it.
        /// </summary>
        [Parameter]
        public List<string> MainActionTypeList { get; set; }

        /// <summary>
        /// IsSelected and Disabled are written directly onto these shared objects; null suppresses
        /// both setup and rendering.
        /// </summary>
        [Parameter]
        public List<SelectableActionModel> AllActionModels { get; set; }
        #endregion
        #region OnParameterSet
        protected override void OnParametersSet()
        {
            if (AllActionModels != null)
            {
                GetActionHeader();
                var allActions = AllActionModels.Select(a => a.Action).ToList();
                foreach (var action in AllActionModels)
                {
                    // Each model gets a fresh list, replacing any UsedInMethods from an earlier
                    // parameter set.
                    var usedInMethods = new List<IAction>();
                    usedInMethods.AddRange(actionEditService.GetUsedInMethodActions(action.Action, allActions));
                    action.UsedInMethods = usedInMethods;
                }
            }
        }
        #endregion
        #region BuildRenderTree
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (AllActionModels != null)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center");
                __builder.AddMarkupContent(2, "<div class=\"me-2\">Select All</div>\n        ");
                __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(3);
                __builder.AddComponentParameter(4, "Checked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(selectAll));
                __builder.AddComponentParameter(5, "CheckedChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool check) => SelectAllCheck(check))));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(6, "\n    ");
                __builder.OpenElement(7, "table");
                __builder.AddAttribute(8, "class", "table table-hover export-table");
                // A header whose type matches no actions is skipped, so empty groups get no thead
                // or tbody.
                foreach (var mainAction in actionHeaderModels)
                {
                    if (GetActions(mainAction.ActionHeader).Count > 0)
                    {
                        __builder.OpenElement(9, "thead");
                        __builder.OpenElement(10, "tr");
                        // The header text, with spaces removed and lowercased, becomes a row
                        // class; for example "User Actions" gives "useractions".
                        __builder.AddAttribute(11, "class", mainAction.ActionHeader.Replace(" ","").ToLower());
                        __builder.OpenElement(12, "th");
                        __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(13);
                        __builder.AddComponentParameter(14, "Checked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(mainAction.IsSelected));
                        __builder.AddComponentParameter(15, "CheckedChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (bool check) => SelectAllCheck(check, mainAction.ActionHeader))));
                        __builder.CloseComponent();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(16, "\n                        ");
                        __builder.OpenElement(17, "th");
                        __builder.AddContent(18, $"{mainAction.ActionHeader} ({GetActions(mainAction.ActionHeader).Count})");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(19, "\n                        <th colspan=\"2\"></th>");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(20, "\n                ");
                        __builder.OpenElement(21, "tbody");
                        foreach (var action in GetActions(mainAction.ActionHeader))
                        {
                            __builder.OpenElement(22, "tr");
                            __builder.AddAttribute(23, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ActionCheckChange(action)));
                            __builder.AddAttribute(24, "style", "cursor:pointer");
                            __builder.OpenElement(25, "td");
                            __builder.AddAttribute(26, "width", "50px");
                            // The checkbox cell stops propagation and has its own handler, so a
                            // click there toggles once. Without this, the cell and row handlers
                            // would both fire and toggle the action back.
                            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 27, "onclick", true);
                            __builder.AddAttribute(28, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ActionCheckChange(action)));
                            __builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(29);
                            // A disabled box marks a method locked by a selected action that uses
                            // it.
                            __builder.AddComponentParameter(30, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(action.Disabled));
                            __builder.AddComponentParameter(31, "Checked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(action.IsSelected));
                            // The cell's click handler applies the change, so this handler does
                            // nothing.
                            __builder.AddComponentParameter(32, "CheckedChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, () => { })));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            __builder.AddMarkupContent(33, "\n                            ");
                            __builder.OpenElement(34, "td");
                            __builder.AddContent(35, action.Action.Name);
                            __builder.CloseElement();
                            __builder.AddMarkupContent(36, "\n                            <td></td>");
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
            }
        }
        #endregion
        #region GetActionHeader
        /// <summary>
        /// Builds unselected header models in MainActionTypeList order; duplicate texts yield
        /// duplicate headers.
        /// </summary>
        private void GetActionHeader()
        {
            actionHeaderModels = new List<ActionHeaderModel>();
            foreach (var action in MainActionTypeList)
            {
                actionHeaderModels.Add(new ActionHeaderModel()
                {
                    ActionHeader = action,
                    IsSelected = false
                });
            }
        }

        #endregion 
        #region GetActions
        /// <summary>
        /// Picks the action subtype by the first keyword found in the lowercased header, checked in
        /// the order user, event, background, method. For example, "Event Handlers" gives the
        /// EventAction items, and a header with none of these keywords gives an empty list. Each
        /// call returns a new list, but its items are the shared models.
        /// </summary>
        private List<SelectableActionModel> GetActions(string actionType)
        {
            List<SelectableActionModel> actions = new List<SelectableActionModel>();
            if (actionType.ToLower().Contains("user"))
            {
                actions = AllActionModels.Where(a => a.Action is UserAction).ToList();
            }
            else if (actionType.ToLower().Contains("event"))
            {
                actions = AllActionModels.Where(a => a.Action is EventAction).ToList();
            }
            else if (actionType.ToLower().Contains("background"))
            {
                actions = AllActionModels.Where(a => a.Action is BackgroundAction).ToList();
            }
            else if (actionType.ToLower().Contains("method"))
            {
                actions = AllActionModels.Where(a => a.Action is MethodAction).ToList();
            }

            return actions;
        }
        #endregion
        #region SelectAllCheck
        /// <summary>
        /// An empty name means the top Select All box: every action in every group is set directly,
        /// disabled ones included, with no cascading. Otherwise only the named group changes; each
        /// action cascades to its used methods first, and a disabled action keeps its own state.
        /// </summary>
        private void SelectAllCheck(bool check, string mainActionName = "")
        {
            if(mainActionName == "")
            {
                selectAll = check;
                foreach (var mainActions in actionHeaderModels)
                {
                    mainActions.IsSelected = check;
                    foreach (var action in GetActions(mainActions.ActionHeader))
                    {
                        action.IsSelected = check;
                    }
                }
            }
            else
            {
                // The name comes from a rendered header, so a match exists; if header texts
                // repeat, the first one gets the flag.
                var mainAction = actionHeaderModels.FirstOrDefault(x => x.ActionHeader == mainActionName);
                mainAction.IsSelected = check;
                selectAll = false;
                foreach (var action in GetActions(mainActionName))
                {
                    CheckCascadedMethodAction(action, check);
                    if (!action.Disabled)
                    {
                        action.IsSelected = check;
                    }
                }
            }
            
        }
        #endregion 
        #region ActionCheckChange
        /// <summary>
        /// Toggles from the action's current state. For a disabled action neither it nor its used
        /// methods change, because CheckCascadedMethodAction also skips disabled actions.
        /// </summary>
        private void ActionCheckChange(SelectableActionModel action)
        {
            var check = !action.IsSelected;

            var selectedAction = AllActionModels.FirstOrDefault(am => am == action);
            // Cascading runs before the action's own flag flips, so during it the clicked action
            // still has its old selection.
            CheckCascadedMethodAction(selectedAction, check);
            if (!selectedAction.Disabled)
            {
                selectedAction.IsSelected = check;
            }
            
        }
        /// <summary>
        /// Scans the other entries of parentAction.UsedInMethods for a MethodCallerAction child
        /// whose MethodId equals the action's id. At the first such caller it resolves the caller's
        /// parent main action in Solution and returns whether that main action is selected. It
        /// returns false when no other used method calls the action.
        /// </summary>
        private bool CheckForDisable(SelectableActionModel parentAction, IAction action)
        {
            foreach(var act in parentAction.UsedInMethods)
            {
                if (act.ActionId != action.ActionId)
                {
                    var methodAction = act.GetChildrenOfType<MethodCallerAction>().FirstOrDefault(x => x.MethodId == action.ActionId);
                    if(methodAction != null)
                    {
                        var callerParent = actionEditService.GetParentMainAction(Solution, methodAction.ActionId);
                        var mam = AllActionModels.FirstOrDefault(a => a.IsSelected && a.Action.ActionId == callerParent.ActionId);
                        return mam != null ? true : false;
                    }
                }


            }
            return false;
        }
        /// <summary>
        /// Acts only when the selected action is enabled. Checking marks each used method selected
        /// and disabled, so the method cannot be cleared on its own. Unchecking only re-enables a
        /// method when CheckForDisable finds no selected caller, and it leaves IsSelected
        /// unchanged. Used methods with no model in AllActionModels are skipped.
        /// </summary>
        private void CheckCascadedMethodAction(SelectableActionModel selectedAction, bool check)
        {
            if (!selectedAction.Disabled)
            {
                foreach (var methodAction in selectedAction.UsedInMethods)
                {
                    var actionModel = AllActionModels.FirstOrDefault(a => a.Action.ActionId == methodAction.ActionId);
                    if (actionModel != null)
                    {
                        if (check)
                        {
                            // The chained assignment sets Disabled and then IsSelected to check,
                            // which is true on this branch.
                            actionModel.IsSelected = actionModel.Disabled = check;
                        }
                        else
                        {
                            if (!CheckForDisable(selectedAction, actionModel.Action))
                            {
                                actionModel.Disabled = false;
                            }
                        }
                    }
                }
            }

        }
        #endregion
    }
}
