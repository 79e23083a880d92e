/*
 * Renders the popup editor for a create-entity-form action: two switches written straight onto
 * SuppressNotification and SuppressError, a controller dropdown bound to TargetName, and, once an
 * entity is resolved, an input for predefined CreateParameters. SelectedSource, the resolved
 * entity, is set only in OnInitialized and OnTargetChanged, so it is not resolved again when the
 * parent passes new parameters. OnTargetChanged asks for confirmation before discarding filled-in
 * parameters, then resets parameters and outgoing variables and looks up the new controller's
 * entity. CanChangeTarget runs on each render to lock the dropdown while outgoing variables are in
 * use, and leaves the reason in inUseVariable.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.CreateEntityFormActions
{
    /// <summary>
    /// Edits CreateEntityFormAction in place: every switch and dropdown handler mutates the bound
    /// action directly.
    /// </summary>
    public class CreateEntityFormActionEditPopup : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Required, because the render and lifecycle methods dereference it without a null check.
        /// </summary>
        [Parameter] public Pelvevan.Models.Actions.CreateEntityFormAction CreateEntityFormAction { get; set; }

        [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
        [Inject] private IPelvevanControllerEditService controllerService { get; set; }
        [Inject] private IBusinessEntityEditService businessEntityEs { get; set; }

        /// <summary>
        /// Null hides the PreDefined Parameter card.
        /// </summary>
        private BusinessEntityEditModel? SelectedSource;

        /// <summary>
        /// Sequence numbers passed to the builder must stay unique per position in this method so
        /// that Blazor can diff renders.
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
            builder.AddComponentParameter(14, "Checked", CreateEntityFormAction.SuppressNotification);
            // Creating the callback with this as receiver makes the component re-render after the
            // switch flips.
            builder.AddComponentParameter(15, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => CreateEntityFormAction.SuppressNotification = value));
            builder.AddComponentParameter(16, "CheckedExpression", (Expression<Func<bool>>)(() => CreateEntityFormAction.SuppressNotification));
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
            builder.AddComponentParameter(28, "Checked", CreateEntityFormAction.SuppressError);
            builder.AddComponentParameter(29, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => CreateEntityFormAction.SuppressError = value));
            builder.AddComponentParameter(30, "CheckedExpression", (Expression<Func<bool>>)(() => CreateEntityFormAction.SuppressError));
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
            // Tooltip text left by the most recent CanChangeTarget call.
            builder.AddAttribute(42, "title", inUseVariable);
            builder.OpenComponent<ControllerDropDownComponent>(43);
            builder.AddComponentParameter(44, "Enabled", CanChangeTarget());
            builder.AddComponentParameter(45, "Value", CreateEntityFormAction.TargetName);
            // Changes go through OnTargetChanged, so confirmation and cleanup come before the new
            // TargetName is set.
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
                builder.AddMarkupContent(49, "<div class=\"card-header\"><label>\n                PreDefined Parameter :\n            </label></div>");

                // Nothing in this class fills CreateParameters before the first render. For an
                // action loaded with null parameters, the card therefore shows only its header
                // until a new target is picked.
                if (CreateEntityFormAction.CreateParameters is not null)
                {
                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "card-element");
                    builder.OpenComponent<BusinessEntityParameterInputComponent>(52);
                    builder.AddComponentParameter(53, "BSE", SelectedSource);
                    builder.AddComponentParameter(54, "Parameters", CreateEntityFormAction.CreateParameters);
                    // False here, whereas the create-entity editor passes true to the same child
                    // component.
                    builder.AddComponentParameter(55, "IsRequiredSeperate", false);
                    builder.AddComponentParameter(56, "Action", (Pelvevan.Models.Actions.IAction)CreateEntityFormAction);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Here TargetName is resolved through the controller to its business entity, as in
        /// OnTargetChanged; a TargetName that names no controller is looked up as an entity name.
        /// </summary>
        protected override void OnInitialized()
        {
            if (!string.IsNullOrEmpty(CreateEntityFormAction.TargetName))
            {
                var controller = controllerService.GetController(Solution, CreateEntityFormAction.TargetName);
                SelectedSource = BusinessEntityEs.Get(Solution, controller?.PelvevanBusinessEntity.BusinessEntityName ?? CreateEntityFormAction.TargetName);
            }
        }

        [Inject] public SfDialogService dialogService { get; set; }

        /// <summary>
        /// Re-selecting the current target is ignored. When any parameter has a non-empty value, a
        /// cancelled confirmation returns before TargetName, parameters or variables change. When
        /// every value is empty, the reset happens without asking.
        /// </summary>
        private async Task OnTargetChanged(string newTarget)
        {

            if (CreateEntityFormAction.TargetName != newTarget)
            {
                // Lets the Count check run when the action was loaded without a parameters object.
                CreateEntityFormAction.CreateParameters ??= new();

                if (CreateEntityFormAction.CreateParameters.Parameters.Count > 0
                    && CreateEntityFormAction.CreateParameters.Parameters.Any(x => !string.IsNullOrEmpty(x.Value)))
                {
                    bool result = await dialogService.ConfirmAsync("By Changing the entity the parameters and any selected variables will be removed.", null);

                    if (!result)
                    {
                        return;
                    }
                }

                // Reset before the lookup so that a controller that cannot be found leaves no
                // entity from the previous target.
                SelectedSource = null;

                CreateEntityFormAction.CreateParameters = new PelvevanParameters();

                // Only the ActionName and ActionDescription metadata outlives a target change.
                CreateEntityFormAction.OutgoingCascadedVariablesMeta.RemoveAll(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");

                CreateEntityFormAction.TargetName = newTarget;

                var newSource = controllerService.GetController(Solution, newTarget);

                // When the controller is not found, parameters and variables have already been
                // cleared and no entity is shown.
                if (newSource is not null)
                {
                    // Resolves through the controller's BusinessEntityName, while TargetName keeps
                    // the value chosen in the dropdown.
                    SelectedSource = BusinessEntityEs.Get(Solution, newSource.PelvevanBusinessEntity.BusinessEntityName);
                }
            }
        }

        private string inUseVariable;
        /// <summary>
        /// Returns false at the first outgoing variable, other than ActionName and
        /// ActionDescription, that VariableIsInUse reports with a non-empty result. As a side
        /// effect it sets inUseVariable for the tooltip. Because it runs during every render, its
        /// cost grows with the number of outgoing variables.
        /// </summary>
        private bool CanChangeTarget()
        {
            foreach (var item in CreateEntityFormAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription"))
            {
                var result = CreateEntityFormAction.VariableIsInUse(item);

                // Null and empty results both mean the variable is not in use.
                if (result is not null && result.Count > 0)
                {
                    inUseVariable = "There are variables in use and cannot change the Entity!";
                    return false;
                }
            }
            inUseVariable = "";
            return true;
        }
    }
}
