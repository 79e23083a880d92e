/*
 * Renders the header row of an action node in the graph. Nothing is drawn while DisplayName is
 * null. Reload and Refresh actions show only their name. Any other action gets three cells: its
 * display name and optional name, an ActionValidationStatusComponent, and, outside debug mode, an
 * ActionEditPopupComponent wrapped in a cascading "SuggestionVariables" list fetched from
 * actionEditService. Before rendering, OnParametersSet gives a GetEntityAction a non-null
 * IncludedSubControllers dictionary. On the first parameter set only, it also names an action
 * without a display name "New".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Services.EditorServices;
using IAction = Pelvevan.Models.Actions.IAction;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionHeader : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// The node interface that represent the specific action in the graph
        /// </summary>
        [Parameter] public IAction Action { get; set; }

        /// <summary>
        /// Triggers when the edit button on the header is clicked.
        /// </summary>
        [Parameter] public EventCallback OnEditClick { get; set; }

        /// <summary>
        /// Cascading Value that contains the NodeGraphEditorState
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditorState { get; set; }

        /// <summary>
        /// Read without a null check in RenderActionCells, so this cascade must be supplied
        /// wherever a non-Reload/Refresh action header renders.
        /// </summary>
        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler ActionDebugHandler { get; set; }

        /// <summary>
        /// Dependency that provides the action edit service used to fetch the suggestions.
        /// </summary>
        [Inject] private IActionEditService actionEditService { get; set; }

        /// <summary>
        /// Dependency that contains the business entity edit service.
        /// </summary>
        [Inject] private IBusinessEntityEditService bseService { get; set; }

        private bool showEditPopup;
        /// <summary>
        /// Limits the "New" default name to the first parameter set. A name cleared later by the
        /// user is not overwritten again.
        /// </summary>
        private bool firstInit = true;
        private Dictionary<string, string> MethodActionErrors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only null suppresses all markup. An empty string still renders the div and table,
            // but the check below then leaves out the row.
            if (Action.DisplayName == null)
            {
                return;
            }

            builder.OpenElement(0, "div");
            // The display name doubles as a CSS class with spaces removed. For example, "Get
            // Entity" gives "graph-node-header GetEntity". Trim then only strips other leading or
            // trailing whitespace such as tabs or newlines.
            builder.AddAttribute(1, "class", "graph-node-header " + Action.DisplayName.Replace(" ", "").Trim());
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "class", "table");

            if (!string.IsNullOrEmpty(Action.DisplayName))
            {
                builder.OpenElement(4, "tr");
                builder.AddAttribute(5, "class", "action-name");

                // These two action kinds get a single name cell, with no validation status and no
                // edit popup.
                if (Action.DisplayName == "ReloadAction" || Action.DisplayName == "RefreshAction")
                {
                    builder.OpenElement(6, "td");
                    builder.OpenElement(7, "strong");
                    builder.AddAttribute(8, "style", "padding:0 0.5rem 0 .5rem;white-space:nowrap");
                    builder.AddContent(9, Action.DisplayName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // Uses sequence numbers 10–33, which do not overlap with those in
                    // BuildRenderTree, so the diff stays stable whichever branch renders.
                    RenderActionCells(builder);
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderActionCells(RenderTreeBuilder builder)
        {
            // The first cell shows "DisplayName:" and, on a second line, Action.Name only when it
            // is non-empty.
            builder.OpenElement(10, "td");
            builder.AddAttribute(11, "width", "50%");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "p-0");
            builder.OpenElement(14, "strong");
            builder.AddAttribute(15, "style", "padding:0 0 0 .5rem !important;white-space:nowrap");
            builder.AddContent(16, Action.DisplayName);
            builder.AddContent(17, ":");
            builder.CloseElement();
            builder.CloseElement();

            if (!string.IsNullOrEmpty(Action.Name))
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "p-0");
                builder.OpenElement(20, "strong");
                builder.AddAttribute(21, "style", "padding:0 0 0 .5rem !important;white-space:nowrap");
                builder.AddContent(22, Action.Name);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenElement(23, "td");
            builder.AddAttribute(24, "width", "30%");
            builder.OpenComponent<ActionValidationStatusComponent>(25);
            builder.AddComponentParameter(26, "Action", Action);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(27, "td");
            builder.AddAttribute(28, "width", "20%");
            // In debug mode the third cell is rendered empty, so the edit popup cannot be opened
            // while debugging.
            if (!ActionDebugHandler.DebugMode)
            {
                builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(29);
                builder.AddComponentParameter(30, "Name", "SuggestionVariables");
                // Suggestions are recomputed on every render of the header from the current
                // Solution and Action, with null passed as the third argument.
                builder.AddComponentParameter(31, "Value", actionEditService.GetSuggestions(Solution, Action, null));
                builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(popupBuilder =>
                {
                    popupBuilder.OpenComponent<ActionEditPopupComponent>(33);
                    popupBuilder.AddComponentParameter(34, "Action", Action);
                    popupBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // Guarantees the dictionary exists before any render, on every parameter set, not just
            // the first.
            if (Action is GetEntityAction getEntityAction)
            {
                getEntityAction.IncludedSubControllers ??= new Dictionary<string, string>();
            }

            if (firstInit)
            {
                // IsNullOrEmpty also covers null. So an action arriving with no display name is
                // renamed before BuildRenderTree's null check, and does render on first display.
                if (string.IsNullOrEmpty(Action.DisplayName))
                {
                    Action.DisplayName = "New";
                }

                firstInit = false;
            }
        }


        /// <summary>
        /// Forwards hover events to the shared editor state together with this node's action, so
        /// the graph can react to the error id hovered.
        /// </summary>
        private async Task MouseOver(string id)
        {
            await NodeGraphEditorState.MouseOverError(Action, id);
        }

        private async Task MouseLeave()
        {
            await NodeGraphEditorState.MouseLeaveNode(Action);
        }
    }
}
