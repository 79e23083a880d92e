/*
 * Renders the editor for an action that deletes a single business entity. Two switches write the
 * suppress-notification and suppress-error flags straight onto the action. A controller drop-down
 * sets the action's TargetName and separately hands back the chosen entity model. That model,
 * loaded from the stored TargetName on initialization or taken from the drop-down, decides whether
 * the target-identifier card is shown; the card's selector appears only when the action already
 * has a TargetIdentifier parameter.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;

namespace Pelvevan.Blazor.Editor.Components.Actions.DeleteEntityActions
{
    public class DeleteEntityActionEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter] public DeleteEntityAction DeleteEntityAction { get; set; }

        [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }

        /// <summary>
        /// Entity model for the chosen controller; it only decides whether the target-identifier
        /// card is rendered and is never written to the action.
        /// </summary>
        private BusinessEntityEditModel SelectedSource;

        /// <summary>
        /// used to decide which target identifier is show, TargetName or TargetCondition
        /// </summary>
        private enum TargetMode
        {
            Identifier,
            Condition
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-group w-50");
            builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label></label></div></div>\n            ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-element");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex");
            builder.AddMarkupContent(11, "<div class=\"me-3\">Suppress Notification </div>\n                    ");
            builder.OpenElement(12, "div");
            // AddSwitch takes sequence numbers 13 to 16 here and 27 to 30 for the second switch,
            // which is why the next literals are 17 and 31.
            AddSwitch(builder, 13, DeleteEntityAction.SuppressNotification,
                value => DeleteEntityAction.SuppressNotification = value,
                () => DeleteEntityAction.SuppressNotification);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n        ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-group w-50");
            builder.AddMarkupContent(20, "<div class=\"card-header \"><div><label></label></div></div>\n            ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "card-element");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex");
            builder.AddMarkupContent(25, "<div class=\"me-3\">Suppress Error </div>\n                    ");
            builder.OpenElement(26, "div");
            AddSwitch(builder, 27, DeleteEntityAction.SuppressError,
                value => DeleteEntityAction.SuppressError = value,
                () => DeleteEntityAction.SuppressError);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // These two closes end the switch row and the outer edit card, so the controller card
            // below is a sibling rather than nested inside it.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\n\n");

            // Business controller card
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "edit-card");
            builder.AddMarkupContent(34, "<div class=\"card-header\"><div><label>Business Controller:</label></div></div>\n    ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "card-element");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex w-50");
            builder.AddMarkupContent(39, "<div style=\"width:30%;\">Source</div>\n            ");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "width:70%;");
            builder.OpenComponent<ControllerDropDownComponent>(42);
            // The drop-down reports a selection twice: as an entity model through this callback,
            // which is kept only for rendering, and as a name through ValueChanged, which is what
            // gets stored on the action.
            builder.AddComponentParameter(43, "OnBusinessEntitySelect",
                EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
            builder.AddComponentParameter(44, "Value", DeleteEntityAction.TargetName);
            // The current TargetName is passed only so the callback's value type can be inferred;
            // the lambda writes the picked name to the action.
            builder.AddComponentParameter(45, "ValueChanged",
                EventCallback.Factory.Create<string>(this,
                    RuntimeHelpers.CreateInferredEventCallback<string>(this,
                        value => DeleteEntityAction.TargetName = value,
                        DeleteEntityAction.TargetName)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (SelectedSource != null)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "edit-card");
                builder.AddMarkupContent(48, "<div class=\"card-header\"><label>\n                Target Identifier :\n            </label></div>");

                // With a null TargetIdentifier the card shows only its header, since nothing in
                // this component creates the parameter.
                if (DeleteEntityAction.TargetIdentifier != null)
                {
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "card-element");
                    builder.OpenComponent<ParameterValueSelector>(51);
                    builder.AddComponentParameter(52, "Parameter", DeleteEntityAction.TargetIdentifier);
                    builder.AddComponentParameter(53, "ValueContainerWidth", "100%");
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Binds a Syncfusion switch two-way to a flag: Checked shows the value, CheckedChanged
        /// runs the setter, and CheckedExpression names the bound property. It uses sequence
        /// through sequence+3, so callers must leave four numbers free.
        /// </summary>
        private void AddSwitch(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setter, Expression<Func<bool>> expression)
        {
            builder.OpenComponent<SfSwitch<bool>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Checked", value);
            builder.AddComponentParameter(sequence + 2, "CheckedChanged",
                EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback<bool>(this, setter, value)));
            builder.AddComponentParameter(sequence + 3, "CheckedExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once before the first render, so a stored TargetName shows the target card again
        /// when the editor is reopened. An empty name, or a Get call that returns null, leaves
        /// SelectedSource null and the card hidden.
        /// </summary>
        protected override void OnInitialized()
        {
            //Fill the Source 
            if (!string.IsNullOrEmpty(DeleteEntityAction.TargetName))
            {
                SelectedSource = BusinessEntityEs.Get(Solution, DeleteEntityAction.TargetName);
            }
        }

        /// <summary>
        /// select the source and set to action
        /// </summary>
        /// <param name="businessEntityModel"></param>
        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            // Every selection, including a repeat of the current one, simply replaces the model;
            // the action's TargetName is updated through the drop-down's ValueChanged callback
            // instead.
            SelectedSource = businessEntityModel;
        }
    }
}
