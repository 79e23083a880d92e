/*
 * Renders the editor for a confirm action as four stacked cards: the confirm and discard button
 * styles, then the Title and Message parameters. OnParametersSet creates a Message parameter when
 * it is missing, but Title may stay null. A null parameter shows as a plus button, and clicking it
 * creates the parameter. After that the card shows a value-only parameter row, with editor
 * suggestions for that field passed down to it as a cascading value.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelvevan.Blazor.Editor.Components.Actions.ConfirmActions
{
    public class ConfirmActionEditComponent : PelvevanSolutionComponentBase
    {
        [Inject]
        private IActionEditService actionEditService { get; set; }
        [Inject]
        private IToastService toastService { get; set; }
        /// <summary>
        /// Supplied by an ancestor's cascading value named BusinessEntity, and only passed on to
        /// each ParameterRowComponent.
        /// </summary>
        [CascadingParameter(Name = "BusinessEntity")]
        public BusinessEntityEditModel BSE { get; set; }
        [Parameter]
        public ConfirmAction ConfirmAction
        {
            get;
            set;
        }
        /// <summary>
        /// Only Message is filled in here, so on first render the Message card opens in edit mode,
        /// while a null Title shows the add button.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (ConfirmAction is not null)
            {
                if (ConfirmAction.Message == null)
                {
                    ConfirmAction.Message = new PelvevanParameter();
                }

            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each card sits in its own region because both helpers reuse the same sequence
            // numbers starting at 0. A region gives every call its own sequence scope, so the diff
            // can tell the four cards apart.
            builder.OpenRegion(0);
            BuildButtonStyleCard(builder, "Confirm Button Style", ConfirmAction.ConfirmButtonStyle);
            builder.CloseRegion();

            builder.OpenRegion(1);
            BuildButtonStyleCard(builder, "Discard Button Style", ConfirmAction.DiscardButtonStyle);
            builder.CloseRegion();

            builder.OpenRegion(2);
            // The lambda assigns the new parameter to the action's property rather than to the
            // helper's local argument, so the object is still there on the next render.
            BuildParameterCard(builder, "Title", ConfirmAction.Title, () => ConfirmAction.Title = new PelvevanParameter(), "ConfirmTitle");
            builder.CloseRegion();

            builder.OpenRegion(3);
            BuildParameterCard(builder, "Message", ConfirmAction.Message, () => ConfirmAction.Message = new PelvevanParameter(), "ConfirmMessage");
            builder.CloseRegion();
        }

        private void BuildButtonStyleCard(RenderTreeBuilder builder, string label, PelvevanButtonStyle buttonStyle)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, $"<div class=\"card-header\"><div><label>{label} : </label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.OpenComponent<ButtonStyleComponent>(6);
            builder.AddComponentParameter(7, "ButtonStyle", buttonStyle);
            builder.AddComponentParameter(8, "CustomText", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// suggestionKey picks which suggestions GetSuggestions returns for this field, for example
        /// ConfirmTitle for the Title card.
        /// </summary>
        private void BuildParameterCard(RenderTreeBuilder builder, string label, PelvevanParameter parameter, Action createParameter, string suggestionKey)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, $"<div class=\"card-header\"><div><label class=\"d-flex w-100\">{label} :</label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            // The two branches use separate sequence numbers (5 to 10 against 11 to 24), so
            // switching from the add button to the editor is diffed as a replacement.
            if (parameter == null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "button-icon");
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "class", "btn btn-sm p-0 text-success");
                // The callback's receiver is this component, so it re-renders after
                // createParameter runs and the card switches to the editor branch.
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, createParameter));
                builder.AddMarkupContent(10, "<i class=\"fas fa-plus\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(11);
                builder.AddComponentParameter(12, "Name", "SuggestionVariables");
                // Suggestions are fetched again on every render for this card's single key. They
                // are passed down under the name SuggestionVariables to the components inside.
                builder.AddComponentParameter(13, "Value", actionEditService.GetSuggestions(Solution, (IAction)ConfirmAction, new List<string> { suggestionKey }));
                builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenElement(15, "table");
                    inner.AddAttribute(16, "class", "table table-sm parameter-table");
                    inner.AddMarkupContent(17, "<thead><tr><th>Type</th><th>Value</th></tr></thead>");
                    inner.OpenElement(18, "tbody");
                    inner.OpenComponent<ParameterRowComponent>(19);
                    inner.AddComponentParameter(20, "BSE", BSE);
                    inner.AddComponentParameter(21, "ValueOnly", true);
                    inner.AddComponentParameter(22, "Parameter", parameter);
                    inner.AddComponentParameter(23, "ShowLabel", false);
                    inner.AddComponentParameter(24, "IsConstraint", false);
                    inner.CloseComponent();
                    inner.CloseElement();
                    inner.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
