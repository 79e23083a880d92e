/*
 * Renders the editor for an action that deletes a list of business entities. Besides the
 * suppress-notification and suppress-error switches, it edits Skip and Take as parameters limited
 * to integer or embedded-code values. It also picks a controller whose entity model drives the
 * where-constraint card. OnParametersSet makes sure both pagination parameters exist before a
 * render reads them. Choosing a controller stores its name on the action through the drop-down's
 * ValueChanged callback, while SelectSource keeps the entity model and resets the where
 * constraints when the source really changes after the first choice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;

namespace Pelvevan.Blazor.Editor.Components.Actions.DeleteEntityListActions
{
    public class DeleteEntityListActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Shared by both pagination selectors, limiting Skip and Take to the Integer or
        /// EmbeddedCode parameter types.
        /// </summary>
        private static readonly IReadOnlyCollection<PelvevanParameterType> PaginationParameterTypes =
            new[]
            {
                PelvevanParameterType.Integer,
                PelvevanParameterType.EmbeddedCode
            };

        [Parameter] public DeleteEntityListAction DeleteEntityListAction { get; set; }

        [Inject] public IBusinessEntityEditService BusinessEntityEs { get; set; }

        private BusinessEntityEditModel SelectedSource;
        /// <summary>
        /// True until a stored source is loaded or the first SelectSource call changes the source,
        /// so the first selection keeps any constraints already stored on the action.
        /// </summary>
        private bool sourceInitial = true;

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
            // Each AddSwitch call uses four sequence numbers: 13 to 16 here and 27 to 30 below, so
            // the literals after them start at 17 and 31.
            AddSwitch(builder, 13, DeleteEntityListAction.SuppressNotification,
                value => DeleteEntityListAction.SuppressNotification = value,
                () => DeleteEntityListAction.SuppressNotification);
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
            AddSwitch(builder, 27, DeleteEntityListAction.SuppressError,
                value => DeleteEntityListAction.SuppressError = value,
                () => DeleteEntityListAction.SuppressError);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // These two closes end the switch row and its edit card, so the pagination card starts
            // as a sibling.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\n\n");

            // Pagination card
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "edit-card");
            builder.AddMarkupContent(34, "<div class=\"card-header\"><label>Pagination</label></div>\n    ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "card-element");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "row-flex");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "card-group me-4");
            builder.AddMarkupContent(41, "<label>Skip</label>\n                ");
            builder.OpenElement(42, "table");
            builder.AddAttribute(43, "style", "width:360px");
            builder.OpenElement(44, "tbody");
            builder.OpenElement(45, "tr");
            builder.OpenComponent<ParameterValueSelector>(46);
            // The selector gets both the owning action and the parameter to edit. SkipParameter is
            // non-null here because OnParametersSet, which runs before the first render, fills it
            // in when it is missing.
            builder.AddComponentParameter(47, "Action", (IAction)DeleteEntityListAction);
            builder.AddComponentParameter(48, "Parameter", DeleteEntityListAction.SkipParameter);
            builder.AddComponentParameter(49, "ValueContainerWidth", "180px");
            builder.AddComponentParameter(50, "AllowedParameterTypes", PaginationParameterTypes);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n            ");

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "card-group");
            builder.AddMarkupContent(54, "<label>Take</label>\n                ");
            builder.OpenElement(55, "table");
            builder.AddAttribute(56, "style", "width:360px");
            builder.OpenElement(57, "tbody");
            builder.OpenElement(58, "tr");
            builder.OpenComponent<ParameterValueSelector>(59);
            builder.AddComponentParameter(60, "Action", (IAction)DeleteEntityListAction);
            builder.AddComponentParameter(61, "Parameter", DeleteEntityListAction.TakeParameter);
            builder.AddComponentParameter(62, "ValueContainerWidth", "180px");
            builder.AddComponentParameter(63, "AllowedParameterTypes", PaginationParameterTypes);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\n\n");

            // Business controller card
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "edit-card");
            builder.AddMarkupContent(67, "<div class=\"card-header\"><div><label>Business Controller: </label></div></div>\n    ");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "card-element");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "d-flex w-50");
            builder.AddMarkupContent(72, "<div style=\"width:30%;\">Source</div>\n            ");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "style", "width:70%;");
            builder.OpenComponent<ControllerDropDownComponent>(75);
            builder.AddComponentParameter(76, "OnBusinessEntitySelect",
                EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
            builder.AddComponentParameter(77, "Value", DeleteEntityListAction.TargetName);
            builder.AddComponentParameter(78, "ValueChanged",
                EventCallback.Factory.Create<string>(this,
                    RuntimeHelpers.CreateInferredEventCallback<string>(this,
                        value => DeleteEntityListAction.TargetName = value,
                        DeleteEntityListAction.TargetName)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The where-constraint card appears only once a source is known, because the
            // constraint editor is given that entity model.
            if (SelectedSource != null)
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "edit-card");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "card-header");
                builder.OpenElement(83, "div");
                builder.OpenElement(84, "label");
                builder.AddMarkupContent(85, "\n                    Where Constraint :\n");

                // The header button toggles the constraints. With none stored, a plus button
                // creates an empty ConstraintsEditModel; otherwise a cross button sets them back
                // to null. The callback's receiver is this component, so it re-renders and the
                // other button appears.
                if (DeleteEntityListAction.WhereConstraints == null)
                {
                    builder.OpenElement(86, "span");
                    builder.AddAttribute(87, "class", "ms-3");
                    builder.OpenElement(88, "button");
                    builder.AddAttribute(89, "class", "btn btn-sm p-0 text-success");
                    builder.AddAttribute(90, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => DeleteEntityListAction.WhereConstraints = new ConstraintsEditModel()));
                    builder.AddMarkupContent(91, "<i class=\"fas fa-plus\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(92, "span");
                    builder.AddAttribute(93, "class", "ms-3");
                    builder.OpenElement(94, "button");
                    builder.AddAttribute(95, "class", "btn btn-sm p-0 text-danger");
                    builder.AddAttribute(96, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => DeleteEntityListAction.WhereConstraints = null));
                    builder.AddMarkupContent(97, "<i class=\"fas fa-times\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(98, "\n        ");
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "card-element");
                // The constraint editor is rendered even while WhereConstraints is null; it
                // receives the action itself rather than the constraints, together with the
                // selected entity model.
                builder.OpenComponent<ActionConstraintComponent>(101);
                builder.AddComponentParameter(102, "Action", (IAction)DeleteEntityListAction);
                builder.AddComponentParameter(103, "SelectedBSE", SelectedSource);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Binds a Syncfusion switch two-way to a flag on the action through value, setter and
        /// expression. It occupies sequence to sequence+3.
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

        protected override void OnInitialized()
        {
            //Fill the Source 
            if (!string.IsNullOrEmpty(DeleteEntityListAction.TargetName))
            {
                SelectedSource = BusinessEntityEs.Get(Solution, DeleteEntityListAction.TargetName);
                // A stored source that is found clears sourceInitial, so the first pick of a
                // different controller already resets the constraints. If Get returns null, the
                // flag stays true and the stored constraints survive the first pick.
                sourceInitial = SelectedSource == null;
            }
        }

        /// <summary>
        /// Runs before the first render and again whenever the parent passes parameters, so a newly
        /// supplied action also gets its pagination parameters.
        /// </summary>
        protected override void OnParametersSet()
        {
            EnsurePaginationParameters();
        }

        /// <summary>
        /// Creates the Skip and Take parameters only where they are missing, seeding each as an
        /// Integer-typed parameter from the action's numeric Skip or Take. For example, an action
        /// with Take 50 gets a Take parameter whose Value is "50", and invariant culture keeps that
        /// text free of locale formatting. Parameters already present are left as they are, so
        /// calling this on every parameter update keeps the user's edits.
        /// </summary>
        private void EnsurePaginationParameters()
        {
            var action = DeleteEntityListAction;

            if (action.SkipParameter == null)
            {
                action.SkipParameter = new PelvevanParameter { Name = "Skip", Value = DeleteEntityListAction.Skip.ToString(CultureInfo.InvariantCulture), ParameterType = PelvevanParameterType.Integer };
            }

            if (action.TakeParameter == null)
            {
                action.TakeParameter = new PelvevanParameter { Name = "Take", Value = DeleteEntityListAction.Take.ToString(CultureInfo.InvariantCulture), ParameterType = PelvevanParameterType.Integer };
            }
        }


        /// <summary>
        /// select the source and set to action
        /// </summary>
        /// <param name="businessEntityModel"></param>
        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            // Acts only when no source is held yet or the picked entity's name differs, so picking
            // the same controller again changes nothing.
            if (SelectedSource == null || SelectedSource.Name != businessEntityModel.Name)
            {
                SelectedSource = businessEntityModel;

                // On the first pick, existing constraints are kept and missing ones become an
                // empty model. Example: a new action picks A, which keeps or creates its
                // constraints; a later pick of B finds sourceInitial false and replaces them with
                // an empty model, discarding constraints built against A.
                DeleteEntityListAction.WhereConstraints ??= new ConstraintsEditModel();

                if (!sourceInitial)
                {
                    DeleteEntityListAction.WhereConstraints = new ConstraintsEditModel();
                }

                // From here on, every real change of source resets the constraints.
                sourceInitial = false;
            }
        }
    }
}
