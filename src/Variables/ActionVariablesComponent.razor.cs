/*
 * Lays out one action's variables panel as sections, each pairing an optional NewVariableComponent
 * that creates entries with an ActionVariableDetailsComponent table over one of the action's
 * variable lists. Outgoing cascaded variables appear for every action except ReturnAction, and
 * index items only for a LoopAction. Incoming cascaded and incoming index lists appear only when
 * they have entries, and they are passed with IsIncoming so their tables have no edit or delete
 * buttons. Each creation callback stamps the access type for its section and appends the new meta
 * to the same action list the table renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Popups;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models;

namespace Pelvevan.Blazor.Editor.Components.Actions.Variables
{
    public class ActionVariablesComponent : PelvevanSolutionComponentBase
    {
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState? NodeGraphEditorState { get; set; }

        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler? ActionDebugHandler { get; set; }
        [Parameter]
        public IAction Action { get; set; }

        private bool showVariablePopup = false;


        /// <summary>
        /// Marks the meta as Outgoing and appends it to the action's outgoing list.
        /// </summary>
        private void AddNewActionVariable(ActionVariableMeta newAction)
        {
            newAction.AccessType = ActionVariableAccessType.Outgoing;
            Action.OutgoingVariablesMeta.Add(newAction);
        }
        /// <summary>
        /// Wired to the cascaded section's OnCreate. It stamps OutgoingCascaded so the meta matches
        /// the list it joins.
        /// </summary>
        private void AddNewCascadedActionVariable(ActionVariableMeta newAction)
        {
            newAction.AccessType = ActionVariableAccessType.OutgoingCascaded;
            Action.OutgoingCascadedVariablesMeta.Add(newAction);
        }
        /// <summary>
        /// Only wired inside the LoopAction section, so the cast there yields the loop action whose
        /// index list receives the item.
        /// </summary>
        private void AddNewIndexItem(ActionVariableMeta newAction)
        {
            newAction.AccessType = ActionVariableAccessType.IndexItem;
            LoopAction loopAction = Action as LoopAction;
            loopAction.OutgoingIndexVariablesMeta.Add(newAction);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered until a Solution is available.
            if (Solution == null)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "variables-container w-100");

            // A ReturnAction gets no outgoing cascaded section, so no cascaded variables can be
            // created for it here.
            if (!(Action is ReturnAction))
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "out-cascaded-variables mt-4");
                builder.AddMarkupContent(4, "<div style=\"font-size:17px; font-weight:700;\">Cascaded variables</div>");
                // New variables cannot be created in debug mode. The existing table below is still
                // shown.
                if (!ActionDebugHandler.DebugMode)
                {
                    builder.OpenComponent<NewVariableComponent>(5);
                    builder.AddComponentParameter(6, "Action", Action);
                    builder.AddComponentParameter(7, "VariableType", ActionVariableAccessType.OutgoingCascaded);
                    builder.AddComponentParameter(8, "OnCreate", EventCallback.Factory.Create<ActionVariableMeta>(this, AddNewCascadedActionVariable));
                    builder.CloseComponent();
                }
                // The table is skipped when the list is null or empty, leaving only the heading
                // and the creation control.
                if (Action.OutgoingCascadedVariablesMeta != null && Action.OutgoingCascadedVariablesMeta.Count > 0)
                {
                    builder.OpenComponent<ActionVariableDetailsComponent>(9);
                    // The action's own list is passed, so additions from OnCreate and deletions
                    // inside the table both change it directly.
                    builder.AddComponentParameter(10, "ActionMetas", Action.OutgoingCascadedVariablesMeta);
                    builder.AddComponentParameter(11, "IsCascading", true);
                    builder.AddComponentParameter(12, "Action", Action);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            // Incoming cascaded variables get no creation control. IsIncoming grays their table
            // and hides its edit and delete buttons.
            if (Action.IncomingCascadedVariablesMeta != null && Action.IncomingCascadedVariablesMeta.Count > 0)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "in-cascaded-variables mt-3");
                builder.AddAttribute(15, "style", "font-style:italic !important;");
                builder.AddMarkupContent(16, "<div style=\"font-size:17px; font-weight:700;\">Incoming Cascaded Variables</div>");
                builder.OpenElement(17, "div");
                builder.OpenComponent<ActionVariableDetailsComponent>(18);
                builder.AddComponentParameter(19, "ActionMetas", Action.IncomingCascadedVariablesMeta);
                builder.AddComponentParameter(20, "IsCascading", true);
                builder.AddComponentParameter(21, "IsIncoming", true);
                builder.AddComponentParameter(22, "Action", Action);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The pattern match both selects loop actions and gives typed access to
            // OutgoingIndexVariablesMeta.
            if (Action is LoopAction loopAction)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "out-Index mt-4");
                builder.AddMarkupContent(25, "<div style=\"font-size:17px; font-weight:700;\">Index Items</div>");
                if (!ActionDebugHandler.DebugMode)
                {
                    builder.OpenComponent<NewVariableComponent>(26);
                    builder.AddComponentParameter(27, "Action", Action);
                    builder.AddComponentParameter(28, "VariableType", ActionVariableAccessType.IndexItem);
                    builder.AddComponentParameter(29, "OnCreate", EventCallback.Factory.Create<ActionVariableMeta>(this, AddNewIndexItem));
                    builder.CloseComponent();
                }
                if (loopAction.OutgoingIndexVariablesMeta != null && loopAction.OutgoingIndexVariablesMeta.Count > 0)
                {
                    // Index items are passed without IsIncoming, so this table keeps its edit and
                    // delete buttons outside debug mode.
                    builder.OpenComponent<ActionVariableDetailsComponent>(30);
                    builder.AddComponentParameter(31, "ActionMetas", loopAction.OutgoingIndexVariablesMeta);
                    builder.AddComponentParameter(32, "Action", Action);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            // Incoming index variables are shown only when present, as an incoming table without
            // IsCascading.
            if (Action.IncomingIndexVariablesMeta != null && Action.IncomingIndexVariablesMeta.Count > 0)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "out-Index mt-4");
                builder.AddMarkupContent(35, "<div style=\"font-size:17px; font-weight:700;\">Incoming index variables</div>");
                builder.OpenComponent<ActionVariableDetailsComponent>(36);
                builder.AddComponentParameter(37, "ActionMetas", Action.IncomingIndexVariablesMeta);
                builder.AddComponentParameter(38, "IsIncoming", true);
                builder.AddComponentParameter(39, "Action", Action);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
