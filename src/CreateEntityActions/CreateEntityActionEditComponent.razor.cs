/*
 * Renders the editor for a create-entity action: two switches that write SuppressNotification and
 * SuppressError straight onto the bound action, a controller dropdown that sets TargetName, and,
 * once a business entity is resolved, a parameter input bound to CreateParameters. SelectedSource
 * is the shared state that decides whether the parameter card appears. OnInitialized and then
 * OnParametersSet resolve it from TargetName, and OnTargetChanged resets it when the user picks
 * another controller. Each render calls CanChangeTarget, which locks the dropdown while any
 * outgoing variable other than ActionName and ActionDescription is in use, and leaves its reason
 * in inUseVariable.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.CreateEntityActions
{
    /// <summary>
    /// The action is edited in place: every handler mutates CreateEntityAction itself, so the
    /// parent sees changes without any save step in this class.
    /// </summary>
    public class CreateEntityActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Must be set before initialization, because the render and every lifecycle method
        /// dereference it without a null check.
        /// </summary>
        [Parameter] public Pelvevan.Models.Actions.CreateEntityAction CreateEntityAction { get; set; }

        [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
        [Inject] private IPelvevanControllerEditService controllerService { get; set; }

        /// <summary>
        /// Null means no entity is resolved, which hides the whole Parameters card in
        /// BuildRenderTree.
        /// </summary>
        private BusinessEntityEditModel? SelectedSource;
        private bool hasConfirmationOnChange;

        /// <summary>
        /// The integer passed to each builder call is a sequence number Blazor uses to diff
        /// renders, so each one must stay unique and tied to its position in this method when
        /// markup is added.
        /// </summary>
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
            builder.OpenComponent<SfSwitch<bool>>(13);
            builder.AddComponentParameter(14, "Checked", CreateEntityAction.SuppressNotification);
            // The callback writes the new value onto the action, and creating it with this as
            // receiver makes Blazor re-render this component after the switch changes.
            builder.AddComponentParameter(15, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => CreateEntityAction.SuppressNotification = value));
            // CheckedExpression identifies the bound property for any surrounding form validation.
            builder.AddComponentParameter(16, "CheckedExpression", (Expression<Func<bool>>)(() => CreateEntityAction.SuppressNotification));
            builder.CloseComponent();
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
            builder.OpenComponent<SfSwitch<bool>>(27);
            builder.AddComponentParameter(28, "Checked", CreateEntityAction.SuppressError);
            builder.AddComponentParameter(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => CreateEntityAction.SuppressError = value));
            builder.AddComponentParameter(30, "CheckedExpression", (Expression<Func<bool>>)(() => CreateEntityAction.SuppressError));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(31, "\n\n");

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
            // Shows the text left by the most recent CanChangeTarget call as a tooltip over the
            // dropdown.
            builder.AddAttribute(42, "title", inUseVariable);
            builder.OpenComponent<ControllerDropDownComponent>(43);
            builder.AddComponentParameter(44, "Enabled", CanChangeTarget());
            builder.AddComponentParameter(45, "Value", CreateEntityAction.TargetName);
            // Selection goes through OnTargetChanged rather than a direct assignment, so its
            // confirmation and cleanup run before TargetName changes.
            builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, OnTargetChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (SelectedSource is not null)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "edit-card");
                builder.AddMarkupContent(49, "<div class=\"card-header\"><label>\n                Parameters :\n            </label></div>");

                // OnParametersSet replaces a null CreateParameters with a new instance, so by the
                // first render this is normally true.
                if (CreateEntityAction.CreateParameters is not null)
                {
                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "card-element");
                    builder.OpenComponent<BusinessEntityParameterInputComponent>(52);
                    builder.AddComponentParameter(53, "BSE", SelectedSource);
                    builder.AddComponentParameter(54, "Parameters", CreateEntityAction.CreateParameters);
                    // True here, whereas the form-action popup passes false for the same child
                    // component.
                    builder.AddComponentParameter(55, "IsRequiredSeperate", true);
                    builder.AddComponentParameter(56, "Action", (Pelvevan.Models.Actions.IAction)CreateEntityAction);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs once, before the first OnParametersSet. Here TargetName is looked up as an entity
        /// name, and OnParametersSet may then overwrite the result with the entity of a matching
        /// controller.
        /// </summary>
        protected override void OnInitialized()
        {
            if (!string.IsNullOrEmpty(CreateEntityAction.TargetName))
            {
                SelectedSource = BusinessEntityEs.Get(Solution, CreateEntityAction.TargetName);
            }
        }

        [Inject] public SfDialogService dialogService { get; set; }

        /// <summary>
        /// Does nothing when the same target is re-selected. If any existing parameter has a
        /// non-empty value, the user must confirm, and declining returns before anything changes.
        /// Example: parameters {A:"", B:"x"} raise the dialog, while {A:""} or an empty list skip
        /// it.
        /// </summary>
        private async Task OnTargetChanged(string newTarget)
        {

            if (CreateEntityAction.TargetName != newTarget)
            {
                // Lets the Count check below run even when the action has no parameters object
                // yet.
                CreateEntityAction.CreateParameters ??= new();

                if (CreateEntityAction.CreateParameters.Parameters.Count > 0
                    && CreateEntityAction.CreateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value)))
                {
                    bool result = await dialogService.ConfirmAsync("By Changing the entity the parameters and any selected variables will be removed.", null);

                    if (!result)
                    {
                        return;
                    }
                }

                // Cleared before the lookup so that a failed controller lookup leaves no entity
                // from the previous target.
                SelectedSource = null;

                CreateEntityAction.CreateParameters = new PelvevanParameters();

                // ActionName and ActionDescription survive every target change; all other outgoing
                // variable metadata is dropped.
                CreateEntityAction.OutgoingCascadedVariablesMeta.RemoveAll(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");

                CreateEntityAction.TargetName = newTarget;

                var newSource = controllerService.GetController(Solution, newTarget);

                // When the controller is missing, the cleanup above has already run and no entity
                // is shown.
                if (newSource is not null)
                {
                    // Looks the entity up by the controller's BusinessEntityName, so TargetName
                    // keeps the controller name while SelectedSource holds its entity.
                    SelectedSource = BusinessEntityEs.Get(Solution, newSource.PelvevanBusinessEntity.BusinessEntityName);
                }
            }
        }
        private string inUseVariable;
        /// <summary>
        /// Returns false at the first outgoing variable, other than ActionName and
        /// ActionDescription, that VariableIsInUse reports in use. As a side effect it sets
        /// inUseVariable, which BuildRenderTree uses as the tooltip. It runs on every render, so
        /// its cost grows with the number of outgoing variables.
        /// </summary>
        private bool CanChangeTarget()
        {
            foreach (var item in CreateEntityAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription"))
            {
                var result = CreateEntityAction.VariableIsInUse(item);

                // A null result and an empty result both count as not in use.
                if (result is not null && result.Count > 0)
                {
                    inUseVariable = "There are variables in use and cannot change the Entity!";
                    return false;
                }
            }
            inUseVariable = "";
            return true;
        }

        private bool sourceInitial = true;
        /// <summary>
        /// Runs after OnInitialized and again whenever the parent passes parameters, so the entity
        /// is resolved again from the current TargetName.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Guarantees a non-null parameters object before the first render, so the Parameters
            // card can show its input.
            CreateEntityAction.CreateParameters ??= new();

            if (!string.IsNullOrEmpty(CreateEntityAction.TargetName))
            {
                // Fetches the whole controller list so that the match below can fall back from
                // controller name to entity name.
                var sourcePelvevanProcess = controllerService.GetControllersList(Solution);

                // Matches TargetName against each controller's name, else its entity name; when
                // nothing matches, SelectedSource keeps whatever value it already had.
                var selectedPelvevanProcess = sourcePelvevanProcess.FirstOrDefault(x => x.Name == CreateEntityAction.TargetName)
                    ?? sourcePelvevanProcess.FirstOrDefault(x => x.PelvevanBusinessEntity.BusinessEntityName == CreateEntityAction.TargetName);

                if (selectedPelvevanProcess is not null)
                {
                    // Takes the entity model straight from the controller rather than through
                    // BusinessEntityEs, unlike OnInitialized and OnTargetChanged.
                    SelectedSource = selectedPelvevanProcess.PelvevanBusinessEntity.BusinessEntity;
                }
            }
        }
    }
}
