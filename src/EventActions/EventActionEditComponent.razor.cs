/*
 * Renders the editor for an event action: an event type dropdown, a publish toggle, a business
 * controller picker shown for every type except UserCreated, a list of OR-joined constraint
 * groups, and a validation popup. The chosen source entity is kept in SelectedSource and passed to
 * every constraint component; it comes from the controller dropdown, or for UserCreated events
 * from the logged-in user's controller. Changing the event type resets SelectedSource and replaces
 * the constraint list. Publishing runs the action's own validation, then either marks it published
 * with a success toast or opens the popup with the results.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.EventActions
{
    public class EventActionEditComponent : PelvevanSolutionComponentBase
    {
        [Inject]
        private IBusinessEntityEditService businessEntityEs { get; set; }

        [Inject]
        private IUserService userService { get; set; }

        [Inject]
        private IToastService toastService { get; set; }


        [Inject]
        private IActionTemplateService actionTemplateService { get; set; }

        [Inject] private ISolutionService solutionService { get; set; }

        /// <summary>
        /// Handed to each OrConstraintComponent as both TargetSbe and SBE; for types other than
        /// UserCreated it stays null until a controller is picked.
        /// </summary>
        private BusinessEntityEditModel SelectedSource;

        /// <summary>
        /// Filled in OnParametersSet with every EventAction among the solution's configured
        /// actions.
        /// </summary>
        private List<IAction> ActionList;

        [Parameter]
        public EventAction EventAction { get; set; }

        private string inUseVariable;
        /// <summary>
        /// isLoading swaps the red validation icon for a spinner; showValidationPopup drives the
        /// popup's ShowDialog and is cleared by its OnDialogClose callback.
        /// </summary>
        private bool isLoading = false;
        private bool showValidationPopup = false;

        /// <summary>
        /// Sequence numbers are literal constants tied to source positions; inside the constraint
        /// foreach the same numbers 66 to 74 repeat for each group, which is how Blazor numbers
        /// loop bodies.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");

            // Event type selection
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-group w-50");
            builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label>Event type: </label></div></div>\n            ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-element");
            builder.OpenComponent<SfDropDownList<EventActionType, string>>(9);
            builder.AddComponentParameter(10, "DataSource", GetEventActionTypes());
            builder.AddComponentParameter(11, "Value", EventAction.EventType);
            builder.AddComponentParameter(12, "ValueChanged",
                EventCallback.Factory.Create<EventActionType>(this, value => EventAction.EventType = value));
            builder.AddComponentParameter(13, "ValueExpression",
                (Expression<Func<EventActionType>>)(() => EventAction.EventType));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(eventsBuilder =>
            {
                eventsBuilder.OpenComponent<DropDownListEvents<EventActionType, string>>(15);
                // EventActionTypeSelected ignores the event args and reads EventAction.EventType,
                // so it relies on ValueChanged having already stored the new type.
                eventsBuilder.AddComponentParameter(16, "ValueChange",
                    EventCallback.Factory.Create<ChangeEventArgs<EventActionType, string>>(this, EventActionTypeSelected));
                eventsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Publish state
            builder.AddMarkupContent(17, "\n        ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-group w-50");
            builder.AddMarkupContent(20, "<div class=\"card-header \"><div><label></label></div></div>\n            ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "card-element");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex align-items-center");
            // When published, the Unpublish button only clears the flag with no checks; when
            // unpublished, the Publish button validates before setting it.
            if (EventAction.Published)
            {
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "class", "btn btn-primary me-3");
                builder.AddAttribute(27, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => EventAction.Published = false));
                builder.AddMarkupContent(28, "\n                            Unpublish\n                        ");
                builder.CloseElement();
                builder.AddMarkupContent(29, "\n                        <i class=\"fas fa-check-circle text-success hand\"></i>");
            }
            else
            {
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "class", "btn btn-success me-3");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Publish));
                builder.AddMarkupContent(33, "\n                            Publish\n                        ");
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n                        ");
                builder.OpenElement(35, "div");
                if (isLoading)
                {
                    builder.AddMarkupContent(36, "<div class=\"loader-spinner text-primary\"></div>");
                }
                else
                {
                    builder.OpenElement(37, "i");
                    builder.AddAttribute(38, "class", "fas fa-times-circle text-danger hand");
                    // Opens the validation popup without changing Published, so results can be
                    // inspected before publishing.
                    builder.AddAttribute(39, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => showValidationPopup = true));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Source controller, not needed for user created events
            if (EventAction.EventType != EventActionType.UserCreated)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "edit-card");
                builder.AddMarkupContent(42, "<div class=\"card-header\"><div><label>Business Controller: </label></div></div>\n        ");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "card-element");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "d-flex align-items-center w-50");
                builder.AddMarkupContent(47, "<div style=\"width:30%;\">Source</div>\n                ");
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "style", "width:70%;");
                builder.OpenComponent<ControllerDropDownComponent>(50);
                // CanChangeTarget runs on every render, so the dropdown locks as soon as any
                // outgoing variable reports a usage.
                builder.AddComponentParameter(51, "Enabled", CanChangeTarget());
                // OnBusinessEntitySelect updates SelectedSource for the constraint editors, while
                // ValueChanged stores only the controller name on the action.
                builder.AddComponentParameter(52, "OnBusinessEntitySelect",
                    EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
                builder.AddComponentParameter(53, "Value", EventAction.TargetController);
                builder.AddComponentParameter(54, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => EventAction.TargetController = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Or constraints
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "edit-card");
            builder.AddMarkupContent(57, "<div class=\"card-header\"><div><label>\n                Or Constraints :\n            </label></div></div>\n\n    ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "card-element");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class");
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "class", "btn btn-sm btn-success");
            // OrConstraint is non-null here because OnParametersSet or EventActionTypeSelected
            // creates it; each click appends one empty constraint group.
            builder.AddAttribute(64, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => EventAction.OrConstraint.Add(new ConstraintsEditModel())));
            builder.AddMarkupContent(65, "\n                Add Constraint\n            ");
            builder.CloseElement();
            builder.CloseElement();
            if (EventAction.OrConstraint != null)
            {
                foreach (var cons in EventAction.OrConstraint)
                {
                    // An Or separator is drawn before every group except the first, compared by
                    // reference; for example three groups give two separators.
                    if (EventAction.OrConstraint != null && !ReferenceEquals(EventAction.OrConstraint.First(), cons))
                    {
                        builder.AddMarkupContent(66, "<div class=\"d-flex justify-content-center align-items-center m-2\"><div style=\"font-size:17px;\"><strong>Or</strong></div></div>");
                    }

                    builder.OpenComponent<OrConstraintComponent>(67);
                    builder.AddComponentParameter(68, "TargetSbe", SelectedSource);
                    builder.AddComponentParameter(69, "DoubleSideCompare", true);
                    builder.AddComponentParameter(70, "SBE", SelectedSource);
                    builder.AddComponentParameter(71, "Action", (IAction)EventAction);
                    builder.AddComponentParameter(72, "Constraints", cons);
                    // The lambda captures this iteration's cons, so each delete callback removes
                    // its own group.
                    builder.AddComponentParameter(73, "OnConstraintDelete",
                        EventCallback.Factory.Create(this, () => HandleDelete(cons)));
                    builder.AddComponentParameter(74, "Title", "Where condition");
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Validation result popup
            builder.AddMarkupContent(75, "\n\n");
            // The popup is part of every render; whether it shows follows showValidationPopup, and
            // IsPublish is always true here.
            builder.OpenComponent<ActionValidationResultPopupComponent>(76);
            builder.AddComponentParameter(77, "ShowDialog", showValidationPopup);
            builder.AddComponentParameter(78, "Action", (IAction)EventAction);
            builder.AddComponentParameter(79, "IsPublish", true);
            builder.AddComponentParameter(80, "OnDialogClose",
                EventCallback.Factory.Create(this, () => showValidationPopup = false));
            builder.AddComponentParameter(81, "HeaderText", "Publish Validation");
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // Creates the list only when it is missing, so existing constraint groups survive
            // parameter updates.
            EventAction.OrConstraint ??= new ObservableCollection<ConstraintsEditModel>();
            // A user created event has no source dropdown, so its source is the user controller's entity.
            if (EventAction.EventType == EventActionType.UserCreated)
            {
                SelectedSource = businessEntityEs.Get(Solution, userService._loggedInUser.GetUserControllerName());
            }
            // Rebuilt from scratch each time parameters are set, so it reflects the solution's
            // current action list.
            ActionList = new List<IAction>();
            List<IAction> list = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
            foreach (IAction action in list)
            {
                if (action is EventAction)
                    ActionList.Add(action);
            }
        }

        private List<string> GetEventActionTypes()
        {
            // Returns the enum member names as strings, which become the dropdown's items.
            return Enum.GetNames(typeof(EventActionType)).ToList();
        }

        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            SelectedSource = businessEntityModel;
        }

        private void HandleDelete(ConstraintsEditModel constraint)
        {
            // Removes the group instance handed over by that group's delete callback;
            // StateHasChanged re-renders so the group and its separator disappear.
            EventAction!.OrConstraint!.Remove(constraint);
            StateHasChanged();
        }

        /// <summary>
        /// Target controller cannot be changed, when the variables in the actions are in use. 
        /// </summary>
        private bool CanChangeTarget()
        {
            // ActionName and ActionDescription are skipped, so they never block a change; the
            // first other outgoing variable with a non-empty usage list returns false. With no
            // such variables the result is true.
            foreach (var variable in
                     EventAction.OutgoingCascadedVariablesMeta.Where(x =>
                         x.LocalName != "ActionName" && x.LocalName != "ActionDescription"))
            {
                var usages = EventAction.VariableIsInUse(variable);
                if (usages != null && usages.Count > 0)
                {
                    inUseVariable = "There are variables in use and cannot change the lookup!";
                    return false;
                }
            }

            inUseVariable = "";
            return true;
        }

        private void EventActionTypeSelected()
        {
            // Check if EventActionType is UserCreated
            if (EventAction.EventType == EventActionType.UserCreated)
            {
                // Set the SelectedSource to the entity of the user controller
                SelectedSource = businessEntityEs.Get(Solution, userService._loggedInUser.GetUserControllerName());
            }
            else
            {
                // Set the SelectedSource to null
                SelectedSource = null;
            }

            // Any type change discards all constraint groups together with the previous source.
            EventAction.OrConstraint = new ObservableCollection<ConstraintsEditModel>();
        }

        private async Task Publish()
        {
            // The loading flag is set and a render requested before validating; the flag is
            // cleared at the end, and the event callback re-renders once the method completes.
            isLoading = true;
            StateHasChanged();
            // Check if the EventAction is valid
            if (Validate())
            {
                EventAction.Published = true;
                toastService.ShowSuccess("Action published");
            }
            else
            {
                // Failed validation forces Published to false and opens the popup listing the
                // results.
                EventAction.Published = false;
                showValidationPopup = true;
            }

            isLoading = false;
        }

        private bool Validate()
        {
            // A single result holding an Error or Critical entry blocks publishing; with no
            // results, or only other error types, the action counts as valid.
            foreach (var result in EventAction.ValidateAll())
            {
                if (result.Errors.Any(x => x.ErrorType == ErrorType.Error || x.ErrorType == ErrorType.Critical))
                    return false;
            }

            return true;
        }
    }
}
