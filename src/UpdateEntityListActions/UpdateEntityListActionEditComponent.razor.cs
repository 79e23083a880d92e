/*
 * Renders the editor for an UpdateEntityListAction: two suppress switches, Skip and Take
 * pagination inputs, a dropdown for the source business entity and, once a source is known, cards
 * for the where constraints and the update parameters. Blazor calls OnInitialized and then
 * OnParametersSet; together they resolve SelectedSource from the action's TargetName.
 * OnParametersSet also makes sure UpdateParameters and both pagination parameters exist before the
 * first render. SelectSource and the sourceInitial flag decide whether choosing another entity
 * keeps or resets the action's constraints and parameters. CanChangeTarget locks the dropdown
 * while outgoing variables of the action are referenced elsewhere.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.UpdateEntityListActions
{
    public class UpdateEntityListActionEditComponent:PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Limits the Skip and Take selectors to a literal integer or a WcfProperty value; any
        /// other parameter type is not offered.
        /// </summary>
        private static readonly IReadOnlyCollection<PelvevanParameterType> PaginationParameterTypes = new[]
        {
            PelvevanParameterType.Integer,
            PelvevanParameterType.WcfProperty
        };
        /// <summary>
        /// Used only in OnInitialized, to resolve the saved TargetName to an edit model.
        /// </summary>
        [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }
        /// <summary>
        /// Used in OnParametersSet to find the controller whose business entity name matches
        /// TargetName.
        /// </summary>
        [Inject] private IPelvevanControllerEditService controllerService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers below are unique within this method so that Blazor's diff can
            // match frames between renders; fragments added with AddContent keep their own
            // numbering from 0.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");
            builder.AddContent(4, RenderSwitchGroup("Suppress Notification ",
                UpdateEntityListAction.SuppressNotification,
                value => UpdateEntityListAction.SuppressNotification = value,
                () => UpdateEntityListAction.SuppressNotification));
            builder.AddContent(5, RenderSwitchGroup("Suppress Error ",
                UpdateEntityListAction.SuppressError,
                value => UpdateEntityListAction.SuppressError = value,
                () => UpdateEntityListAction.SuppressError));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "edit-card");
            builder.AddMarkupContent(8, "<div class=\"card-header\"><label>Pagination</label></div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-element");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row-flex");
            builder.AddContent(13, RenderPaginationGroup("card-group me-4", "Skip", UpdateEntityListAction.SkipParameter));
            builder.AddContent(14, RenderPaginationGroup("card-group", "Take", UpdateEntityListAction.TakeParameter));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "edit-card");
            builder.AddMarkupContent(17, "<div class=\"card-header\"><div><label>Business Entity : </label></div></div>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-element");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex w-50");
            builder.AddMarkupContent(22, "<div style=\"width:30%;\">Source</div>");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "style", "width:70%;");
            builder.AddAttribute(25, "title", inUseVariable);
            builder.OpenComponent<ControllerDropDownComponent>(26);
            // CanChangeTarget also updates inUseVariable as a side effect, so the dropdown's
            // enabled state and the tooltip come from the same check.
            builder.AddComponentParameter(27, "Enabled", CanChangeTarget());
            builder.AddComponentParameter(28, "OnBusinessEntitySelect",
                EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
            builder.AddComponentParameter(29, "Value", UpdateEntityListAction.TargetName);
            builder.AddComponentParameter(30, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => UpdateEntityListAction.TargetName = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Where constraints and update parameters depend on the entity's fields, so these
            // cards appear only after a source has been resolved or chosen.
            if (SelectedSource != null)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "edit-card");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "card-header");
                builder.OpenElement(35, "div");
                builder.OpenElement(36, "label");
                builder.AddContent(37, "Where Constraint :");
                builder.OpenElement(38, "span");
                builder.AddAttribute(39, "class", "ms-3");
                builder.OpenElement(40, "button");
                // The button toggles the constraint block: a null WhereConstraints shows a plus
                // that creates an empty model, and a non-null one shows a cross that clears it
                // back to null.
                if (UpdateEntityListAction.WhereConstraints == null)
                {
                    // The two branches use different sequence numbers (41–43 and 44–46), so the
                    // diff treats them as separate frames and does not patch one into the other.
                    builder.AddAttribute(41, "class", "btn btn-sm p-0 text-success");
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => UpdateEntityListAction.WhereConstraints = new ConstraintsEditModel()));
                    builder.AddMarkupContent(43, "<i class=\"fas fa-plus\"></i>");
                }
                else
                {
                    builder.AddAttribute(44, "class", "btn btn-sm p-0 text-danger");
                    builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => UpdateEntityListAction.WhereConstraints = null));
                    builder.AddMarkupContent(46, "<i class=\"fas fa-times\"></i>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "card-element");
                builder.OpenComponent<ActionConstraintComponent>(49);
                builder.AddComponentParameter(50, "Action", (IAction)UpdateEntityListAction);
                builder.AddComponentParameter(51, "SelectedBSE", SelectedSource);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "edit-card");
                builder.AddMarkupContent(54, "<div class=\"card-header\"><label>Update Parameters :</label></div>");
                // OnParametersSet always sets UpdateParameters before rendering, so this check
                // only fails if the property is set to null in between.
                if (UpdateEntityListAction.UpdateParameters != null)
                {
                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "card-element");
                    builder.OpenComponent<BusinessEntityParameterInputComponent>(57);
                    // Adding or removing a parameter changes the shared list in place, so the
                    // parent re-renders itself to show the change.
                    builder.AddComponentParameter(58, "OnAdd", EventCallback.Factory.Create(this, StateHasChanged));
                    builder.AddComponentParameter(59, "OnRemove", EventCallback.Factory.Create(this, StateHasChanged));
                    builder.AddComponentParameter(60, "BSE", SelectedSource);
                    builder.AddComponentParameter(61, "Parameters", UpdateEntityListAction.UpdateParameters);
                    builder.AddComponentParameter(62, "IsRequiredSeperate", false);
                    builder.AddComponentParameter(63, "Action", (IAction)UpdateEntityListAction);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders one labelled SfSwitch card; the caller passes the current value, a setter that
        /// writes it back to the action, and an expression that points at the same property for the
        /// switch's binding metadata.
        /// </summary>
        private RenderFragment RenderSwitchGroup(string caption, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-group w-50");
            builder.AddMarkupContent(2, "<div class=\"card-header \"><div><label></label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "me-3");
            builder.AddContent(9, caption);
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.OpenComponent<SfSwitch<bool>>(11);
            builder.AddComponentParameter(12, "Checked", value);
            // The setter runs through an EventCallback bound to this component, so the editor
            // re-renders after every toggle.
            builder.AddComponentParameter(13, "CheckedChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.AddComponentParameter(14, "CheckedExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Builds one Skip or Take input that edits the given PelvevanParameter directly, limited to
        /// the allowed pagination types.
        /// </summary>
        private RenderFragment RenderPaginationGroup(string cssClass, string caption, PelvevanParameter parameter) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenElement(2, "label");
            builder.AddContent(3, caption);
            builder.CloseElement();
            builder.OpenElement(4, "table");
            builder.AddAttribute(5, "style", "width:360px");
            builder.OpenElement(6, "tbody");
            builder.OpenElement(7, "tr");
            // The selector receives the same parameter object the action holds, so edits go
            // directly into SkipParameter or TakeParameter without a copy-back step.
            builder.OpenComponent<ParameterValueSelector>(8);
            builder.AddComponentParameter(9, "Action", (IAction)UpdateEntityListAction);
            builder.AddComponentParameter(10, "Parameter", parameter);
            builder.AddComponentParameter(11, "ValueContainerWidth", "180px");
            builder.AddComponentParameter(12, "AllowedParameterTypes", PaginationParameterTypes);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Runs once, before the first OnParametersSet. If the saved TargetName cannot be resolved,
        /// sourceInitial stays true, and the user's first pick then keeps any constraints and
        /// parameters the action already has.
        /// </summary>
        protected override void OnInitialized()
        {
            if (!string.IsNullOrEmpty(UpdateEntityListAction.TargetName))
            {
                SelectedSource = BusinessEntityEs.Get(Solution, UpdateEntityListAction.TargetName);
                // For example, if the action loads with TargetName "Orders" and that entity is
                // found, sourceInitial becomes false, and switching later to "Customers" clears
                // the existing constraints and parameters.
                sourceInitial = SelectedSource == null;
            }
        }

        [Parameter] public UpdateEntityListAction UpdateEntityListAction { get; set; }

        private BusinessEntityEditModel SelectedSource = null;
        private bool sourceInitial = true;

        /// <summary>
        /// Selecting the entity that is already selected, compared by Name, does nothing. Any other
        /// choice replaces SelectedSource and, unless this is the first resolution, starts the
        /// constraints and parameters over.
        /// </summary>
        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
            {
                SelectedSource = businessEntityModel;
                // On the first selection, null members get empty models while loaded ones are
                // kept; the reset below then takes over for every later change of entity.
                UpdateEntityListAction.WhereConstraints ??= new();
                UpdateEntityListAction.UpdateParameters ??= new();
                if (!sourceInitial)
                {
                    UpdateEntityListAction.WhereConstraints = new();
                    UpdateEntityListAction.UpdateParameters = new();
                }
                // After the first selection, every later change of entity counts as a change of
                // target and triggers the reset.
                sourceInitial = false;
            }
        }
        protected override void OnParametersSet()
        {
            // Runs on every parameter update, so a newly supplied action gets its missing members
            // filled in before BuildRenderTree uses them.
            UpdateEntityListAction.UpdateParameters ??= new();
            EnsurePaginationParameters();

            if (!string.IsNullOrEmpty(UpdateEntityListAction.TargetName))
            {
                var controllers = controllerService.GetControllersList(Solution);
                // Takes the first controller whose entity name equals TargetName; if none matches,
                // SelectedSource keeps the value set earlier.
                var controller = controllers.FirstOrDefault(x => x.PelvevanBusinessEntity.BusinessEntityName == UpdateEntityListAction.TargetName);
                if (controller != null)
                    SelectedSource = controller.PelvevanBusinessEntity.BusinessEntity;
            }
        }

        /// <summary>
        /// Creates each pagination parameter only when it is missing, so edited values survive
        /// later parameter updates. The initial value comes from the action's numeric Skip or Take;
        /// a Take of 50, for example, becomes an Integer parameter with Value "50".
        /// </summary>
        private void EnsurePaginationParameters()
        {
            if (UpdateEntityListAction.SkipParameter == null)
            {
                UpdateEntityListAction.SkipParameter = new PelvevanParameter
                {
                    Name = "Skip",
                    Value = UpdateEntityListAction.Skip.ToString(CultureInfo.InvariantCulture),
                    ParameterType = PelvevanParameterType.Integer
                };
            }

            if (UpdateEntityListAction.TakeParameter == null)
            {
                UpdateEntityListAction.TakeParameter = new PelvevanParameter
                {
                    Name = "Take",
                    Value = UpdateEntityListAction.Take.ToString(CultureInfo.InvariantCulture),
                    ParameterType = PelvevanParameterType.Integer
                };
            }
        }

        string inUseVariable = "";
        /// <summary>
        /// Blocks a change of target while any outgoing cascaded variable of the action is
        /// referenced by name or by ID. ActionName and ActionDescription are left out of the check,
        /// so references to those two alone never lock the dropdown.
        /// </summary>
        private bool CanChangeTarget()
        {
            var items = UpdateEntityListAction.OutgoingCascadedVariablesMeta.Where(x => x.LocalName != "ActionName" && x.LocalName != "ActionDescription");
            foreach (var item in items)
            {
                var _cascadeList = UpdateEntityListAction.VariableNameIsInUse(item.VariableName)
                    .Concat(UpdateEntityListAction.VariableIdInUse(item.ID)).ToList();
                if (_cascadeList is { Count: > 0 })
                {
                    // The message is shown as the tooltip of the dropdown's container.
                    inUseVariable = "There are variables in use and cannot change the lookup!";
                    return false;
                }
            }
            // Clearing the message here means a lock that no longer applies also drops its tooltip
            // on the next check.
            inUseVariable = "";
            return true;
        }

        private bool HasDraft()
        {
            return UpdateEntityListAction.UpdateParameters.Parameters.Any(x=> !String.IsNullOrEmpty(x.Value));
        }
    }
}
