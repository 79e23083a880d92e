/*
 * Renders the body of an action card in the node graph editor. It shows detail rows for the
 * target, method or export file, depending on the action's concrete type. It adds a toast preview
 * button for toast actions and a strip of incoming and outgoing variable icons that open tooltips.
 * BuildRenderTree does all the markup, using two local helpers that wrap their output in render
 * regions so each call can reuse small sequence numbers. GetTargetName, the toast helpers and the
 * incoming/outgoing checks supply the values and decisions it renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;
using Pelvevan.Blazor.Editor.Components.Actions.Variables;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    /// <summary>
    /// Requires the ActionDebugHandler cascading value, since BuildRenderTree reads DebugMode from
    /// it without a null check.
    /// </summary>
    public class ActionCardBodyComponent : PelvevanSolutionComponentBase
    {
        #region Parameters
        [Parameter] public IAction Action { get; set; }
        [CascadingParameter(Name = "NodeGraphEditorState")] public Data.NodeGraphEditState NodeGraphEditorState { get; set; }
        [CascadingParameter(Name = "ActionDebugHandler")] public Services.ActionDebugHandler ActionDebugHandler { get; set; }
        #endregion

        #region Methods
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Null actions, ReloadAction and RefreshAction render nothing at all, not even the
            // card-body div.
            if (Action == null || Action is ReloadAction || Action is RefreshAction)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-body");

            // The icon list is hidden in debug mode; ActionCardComponent shows the debug panel in
            // that mode instead.
            if (!ActionDebugHandler.DebugMode)
            {
                builder.OpenComponent<ActionCardIconListComponent>(2);
                builder.AddComponentParameter(3, "Action", Action);
                builder.CloseComponent();
            }

            // The last test is true for any action that is not a ReturnAction, so this is false
            // only for a ReturnAction that also implements IEndingAction. That case hides the
            // detail rows and the variable selector.
            bool showDetails = Action is not IEndingAction || Action is BreakLoop || Action is ContinueLoop || Action is not ReturnAction;

            if (showDetails)
            {
                // Each detail row is emitted only when its value is non-empty. The row's outer
                // sequence numbers are spaced six apart because AddBodyDetails uses 0 to 5 inside
                // its own region.
                if (Action is BreakLoop breakLoop && !string.IsNullOrEmpty(breakLoop.LoopTarget))
                {
                    // GetTargetName turns the stored loop id into the name of the source action.
                    // It yields an empty value when no variable meta references that id.
                    AddBodyDetails(4, "Target Loop:", GetTargetName(breakLoop, breakLoop.LoopTarget));
                }
                if (Action is ContinueLoop continueLoop && !string.IsNullOrEmpty(continueLoop.LoopTarget))
                {
                    AddBodyDetails(10, "Target Loop:", GetTargetName(continueLoop, continueLoop.LoopTarget));
                }
                if (Action is LoopAction loopAction && !string.IsNullOrEmpty(loopAction.LoopTarget))
                {
                    AddBodyDetails(16, "Index:", GetTargetName(loopAction, loopAction.LoopTarget));
                }
                if (Action is MethodCallerAction methodCaller && !string.IsNullOrEmpty(methodCaller.MethodName))
                {
                    AddBodyDetails(22, "Method:", methodCaller.MethodName);
                }
                // Both the folder and the template must be set; the row shows them joined as
                // "folder:template".
                if (Action is ExportAction exportAction && !string.IsNullOrEmpty(exportAction.FolderName) && !string.IsNullOrEmpty(exportAction.TemplateName))
                {
                    AddBodyDetails(28, "Export File:", exportAction.FolderName + ":" + exportAction.TemplateName);
                }
                if (Action is GetEntityAction getEntity && !string.IsNullOrEmpty(getEntity.TargetName))
                {
                    AddBodyDetails(34, "Target:", getEntity.TargetName);
                }
                if (Action is GetEntityListAction getEntityList && !string.IsNullOrEmpty(getEntityList.TargetName))
                {
                    AddBodyDetails(40, "Target:", getEntityList.TargetName);
                }
                if (Action is UpdateEntityAction updateEntity && !string.IsNullOrEmpty(updateEntity.TargetName))
                {
                    AddBodyDetails(46, "Target:", updateEntity.TargetName);
                }
                if (Action is UpdateEntityListAction updateEntityList && !string.IsNullOrEmpty(updateEntityList.TargetName))
                {
                    AddBodyDetails(52, "Target:", updateEntityList.TargetName);
                }
                // Toast actions always get the preview container. Only the button inside it varies
                // with whether a message is present.
                if (Action is ToastAction toastAction)
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "body-details");
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "preview-button");
                    // CheckToastPreview returns false when the message has text, so this branch
                    // renders the clickable button.
                    if (!CheckToastPreview(toastAction))
                    {
                        builder.OpenElement(62, "button");
                        builder.AddAttribute(63, "class", "btn btn-sm ");
                        builder.AddAttribute(64, "title", "Show toast preview");
                        // The lambda captures this toastAction, so a click shows the message of
                        // the action rendered here.
                        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CreateToast(toastAction)));
                        builder.AddMarkupContent(66, "<i class=\"fas fa-comment-dots\"></i>");
                        builder.CloseElement();
                    }
                    else
                    {
                        // With no message, a greyed static button is rendered with no click
                        // handler, so CreateToast never runs on an empty message from this card.
                        builder.AddMarkupContent(67, "<button class=\"btn btn-sm btn-dis\" title=\"Toast message field is empty\"><i class=\"fas fa-comment-dots text-muted\"></i></button>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "variable-icons");

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "incoming-icons");
            builder.AddAttribute(72, "style");
            // ActionHasIncomming guards the whole group, and each list is still checked so only
            // non-empty kinds get an icon. For example, one local and zero cascaded or index
            // variables yields a single "local" icon.
            if (ActionHasIncomming())
            {
                if (Action.IncomingVariableMeta.Count > 0)
                {
                    // Each tooltip call reserves a block of outer sequence numbers (73, 89, 105)
                    // larger than the 0 to 10 the helper uses inside its region.
                    AddVariableTooltip(73, "local", "Incoming Variables", "in-local", Position.LeftCenter, Action.IncomingVariableMeta, ActionVariablesTooltipsComponent.VariableType.Local, true);
                }
                if (Action.IncomingCascadedVariablesMeta.Count > 0)
                {
                    AddVariableTooltip(89, "cascade", "Incoming Cascade", "in-cascade", Position.LeftCenter, Action.IncomingCascadedVariablesMeta, ActionVariablesTooltipsComponent.VariableType.Cascaded, true);
                }
                if (Action.IncomingIndexVariablesMeta.Count > 0)
                {
                    AddVariableTooltip(105, "index", "Incoming index Variables", "in-index", Position.LeftCenter, Action.IncomingIndexVariablesMeta, ActionVariablesTooltipsComponent.VariableType.Index, true);
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(121, "\n            ");

            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "variable-slector-icon");
            builder.AddAttribute(124, "title", "Select Variables");
            // The variable selector popup follows the same showDetails rule as the detail rows.
            if (showDetails)
            {
                builder.OpenComponent<ActionVariablesEditPopupComponent>(125);
                builder.AddComponentParameter(126, "Action", Action);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(127, "\n            ");

            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "class", "outgoing-icons");
            // Mirrors the incoming group, but tooltips open to the right and use the outgoing
            // icon.
            if (ActionHasOutgoing())
            {
                if (Action.OutgoingVariablesMeta.Count > 0)
                {
                    AddVariableTooltip(130, "local", "Outgoing Variables", "out-local", Position.RightCenter, Action.OutgoingVariablesMeta, ActionVariablesTooltipsComponent.VariableType.Local, false);
                }
                if (Action.OutgoingCascadedVariablesMeta.Count > 0)
                {
                    AddVariableTooltip(145, "cascade", "Outgoing Cascaded Variables", "out-cascade", Position.RightCenter, Action.OutgoingCascadedVariablesMeta, ActionVariablesTooltipsComponent.VariableType.Cascaded, false);
                }
                if (Action.OutgoingIndexVariablesMeta.Count > 0)
                {
                    AddVariableTooltip(160, "index", "Outgoing index Variables", "out-index", Position.RightCenter, Action.OutgoingIndexVariablesMeta, ActionVariablesTooltipsComponent.VariableType.Index, false);
                }
            }
            builder.CloseElement();

            // Closes the variable-icons div and then the card-body div opened at the top.
            builder.CloseElement();
            builder.CloseElement();

            // Local helper that renders a label/value row. The label goes in as raw markup and the
            // value as text content. OpenRegion gives it its own sequence space, so calls at
            // different outer sequences do not collide.
            void AddBodyDetails(int sequence, string label, string value)
            {
                builder.OpenRegion(sequence);
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "body-details");
                builder.AddMarkupContent(2, "<strong>" + label + "</strong>\n                        ");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "ps-1");
                builder.AddContent(5, value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseRegion();
            }

            // Local helper that renders one clickable icon wrapped in a Syncfusion tooltip listing
            // the given variable metas. The tooltip's Target selector ("#" + targetId) matches the
            // id given to the button in ChildContent, which is how the tooltip finds its trigger.
            void AddVariableTooltip(int sequence, string cssClass, string title, string targetId, Position position, List<ActionVariableMeta> metas, ActionVariablesTooltipsComponent.VariableType variableType, bool isIncoming)
            {
                // Incoming groups use the sign-in icon and outgoing groups use the sign-out icon.
                string icon = isIncoming ? "fa-sign-in-alt" : "fa-sign-out-alt";

                builder.OpenRegion(sequence);
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", cssClass);
                builder.AddAttribute(2, "title", title);
                builder.OpenComponent<SfTooltip>(3);
                builder.AddComponentParameter(4, "CssClass", "e-tooltip-css");
                builder.AddComponentParameter(5, "OpensOn", "Click");
                builder.AddComponentParameter(6, "Target", "#" + targetId);
                builder.AddComponentParameter(7, "Position", position);
                // IsSticky keeps the tooltip open after the click that opened it.
                builder.AddComponentParameter(8, "IsSticky", true);
                builder.AddComponentParameter(9, "ContentTemplate", (RenderFragment)(content =>
                {
                    content.OpenComponent<ActionVariablesTooltipsComponent>(0);
                    content.AddComponentParameter(1, "ActionVariableMetas", metas);
                    content.AddComponentParameter(2, "VariableTypes", variableType);
                    // IsIncoming is only set for incoming groups. Outgoing ones leave the tooltip
                    // component's own default in place.
                    if (isIncoming)
                    {
                        content.AddComponentParameter(3, "IsIncoming", true);
                    }
                    content.CloseComponent();
                }));
                builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(0, "<button class=\"btn p-0\" id=\"" + targetId + "\"><i class=\"fas " + icon + "\"></i></button>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseRegion();
            }
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
        }
        #endregion

        #region Injected Services
        /// <summary>
        /// Blazored toast service used by CreateToast to show the preview.
        /// </summary>
        [Inject] private IToastService toastService { get; set; }
        #endregion

        /// <summary>
        /// Returns true when the message is null or empty, meaning the preview must be disabled,
        /// and false when there is text to show.
        /// </summary>
        private bool CheckToastPreview(ToastAction toastAction)
        {
            if (toastAction.Message != null && !string.IsNullOrEmpty(toastAction.Message.Value))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Shows the message with the toast style matching the action's type. Any NotificationType
        /// outside these four cases shows nothing. Message.Value is read without a null check,
        /// which relies on the button being rendered only when the message has text.
        /// </summary>
        private void CreateToast(ToastAction toastAction)
        {
            switch (toastAction.ToastType)
            {
                case INotification.NotificationType.Success:
                    toastService.ShowSuccess(toastAction.Message.Value);
                    break;
                case INotification.NotificationType.Error:
                    toastService.ShowError(toastAction.Message.Value);
                    break;
                case INotification.NotificationType.Warning:
                    toastService.ShowWarning(toastAction.Message.Value);
                    break;
                case INotification.NotificationType.Info:
                    toastService.ShowInfo(toastAction.Message.Value);
                    break;
            }
        }

        /// <summary>
        /// Searches every variable meta of the action for the first whose SourceActionId equals id
        /// and returns its SourceAction. It returns an empty string when none matches, so the
        /// detail row then shows just the label.
        /// </summary>
        private string GetTargetName(IAction action, string id)
        {
            var variable = action.GetAllActionVariableMetas().FirstOrDefault(av => av.SourceActionId == id);
            if(variable !=null)
            {
                return variable.SourceAction;
            }
            return "";
        }

        /// <summary>
        /// True when any of the three incoming lists (local, cascaded, index) has at least one
        /// entry.
        /// </summary>
        private bool ActionHasIncomming()
        {
            if (Action.IncomingVariableMeta.Count > 0 || Action.IncomingCascadedVariablesMeta.Count >0 || Action.IncomingIndexVariablesMeta.Count>0)
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// True when any of the three outgoing lists has at least one entry; the order of the
        /// checks does not change the result.
        /// </summary>
        private bool ActionHasOutgoing()
        {
            if (Action.OutgoingVariablesMeta.Count > 0 ||Action.OutgoingIndexVariablesMeta.Count>0 || Action.OutgoingCascadedVariablesMeta.Count >0)
            {
                return true;
            }
            else return false;
        }
    }
}
