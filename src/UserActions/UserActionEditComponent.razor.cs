/*
 * Renders a Blazor editor form for one user action by building the render tree by hand, card by
 * card, and writes every edit straight back into the bound UserAction object. OnParametersSet
 * loads the run-type names and resolves the selected business entity from the action's target
 * controller. That entity, SelectedSource, is shared state: picking a controller in the dropdown
 * replaces it, and the label and condition editors read it. Publishing runs the action validation
 * service and either marks the action published or opens the validation popup, with isLoading and
 * showValidationPopup driving what the controller card and popup show on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Blazor.Editor.Models;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using System.Linq.Expressions;

namespace Pelvevan.Blazor.Editor.Components.Actions.UserActions
{
    /// <summary>
    /// Has no markup file of its own: BuildRenderTree calls the card builders in a fixed order, and
    /// each builder uses hard-coded sequence numbers so Blazor's diff can match elements between
    /// renders.
    /// </summary>
    public class UserActionEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Edited in place: the dropdowns, switches and buttons assign directly to its properties
        /// instead of working on a copy.
        /// </summary>
        [Parameter]
        public UserAction UserAction { get; set; }

        /// <summary>
        /// The controller list from this service is searched by name in OnParametersSet to find the
        /// business entity behind the action's target controller.
        /// </summary>
        [Inject] private IPelvevanControllerEditService controllerService { get; set; }
        [Inject] private Blazored.Toast.Services.IToastService toastService { get; set; }
        [Inject] private Pelvevan.Services.ISolutionService solutionService { get; set; }
        [Inject] private IActionTemplateService actionTemplateService { get; set; }
        [Inject] private IActionEditService actionEditService { get; set; }
        [Inject] private Pelvevan.Services.IActionService actionService { get; set; }


        /// <summary>
        /// True only while Publish runs; while it is set, the controller card shows a spinner in
        /// place of the red "not published" icon.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Bound to the popup's ShowDialog. Publish sets it after a failed validation, and so does
        /// clicking the red icon. The popup's close callback clears it.
        /// </summary>
        private bool showValidationPopup = false;

        /// <summary>
        /// The two condition cards need a business entity for their editors, so they appear only
        /// after a controller has been resolved in OnParametersSet or picked in the dropdown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildControllerCard(builder);
            builder.AddMarkupContent(38, "\n");
            BuildRunTypeCard(builder);
            builder.AddMarkupContent(77, "\n\n\n\n");
            BuildButtonStyleCard(builder);
            builder.AddMarkupContent(89, "\n\n\n\n");
            BuildDisplayLabelCard(builder);
            if (SelectedSource is not null)
            {
                BuildConditionCard(builder, "Visibility Condition :", true);
                BuildConditionCard(builder, "Enable Condition :", false);
            }
            // Always added, even when hidden, so its ShowDialog parameter alone decides whether
            // the dialog is open.
            BuildValidationPopup(builder);
        }

        /// <summary>
        /// Left half holds the controller picker and right half holds the publish state. The branch
        /// on Published swaps the whole right-hand content between an Unpublish button with a green
        /// check and a Publish button with a spinner or red icon.
        /// </summary>
        private void BuildControllerCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row-flex");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-group w-50");
            builder.AddMarkupContent(6, "<div class=\"card-header \"><div><label>Business Controller: </label></div></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-element");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "w-100");
            builder.OpenComponent<ControllerDropDownComponent>(11);
            // Two separate callbacks: this one updates SelectedSource with the chosen entity,
            // while ValueChanged below stores only the controller name on the action.
            builder.AddComponentParameter(12, "OnBusinessEntitySelect", EventCallback.Factory.Create<BusinessEntityEditModel>(this, SelectSource));
            builder.AddComponentParameter(13, "Value", UserAction.TargetController);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => UserAction.TargetController = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(15, "\n");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "card-group w-50");
            builder.AddMarkupContent(18, "<div class=\"card-header \"><div><label></label></div></div>");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-element");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex align-items-center");
            // Which branch renders depends only on the action's current Published flag, so the
            // card flips as soon as either button changes it and the component re-renders.
            if (UserAction.Published)
            {
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "class", "btn btn-warning me-3");
                // Unpublishing just clears the flag and runs no validation, unlike Publish.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UserAction.Published = false));
                builder.AddContent(26, "Unpublish");
                builder.CloseElement();
                builder.AddMarkupContent(27, "<i class=\"fas fa-check-circle text-success hand\"></i>");
            }
            else
            {
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "btn btn-success me-3");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Publish));
                builder.AddContent(31, "Publish");
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n");
                builder.OpenElement(33, "div");
                // The spinner and the red icon share one wrapper div, so only one of them is shown
                // at a time.
                if (isLoading)
                {
                    builder.AddMarkupContent(34, "<div class=\"loader-spinner text-primary\"></div>");
                }
                else
                {
                    builder.OpenElement(35, "i");
                    builder.AddAttribute(36, "class", "fas fa-times-circle text-danger hand");
                    // Lets the user reopen the last validation report without publishing again.
                    builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showValidationPopup = true));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Left half picks the run type; right half holds the Allow Bulk and Allow Cancel switches.
        /// </summary>
        private void BuildRunTypeCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "edit-card");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "row-flex");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "card-group w-50");
            builder.AddMarkupContent(45, "<div class=\"card-header \"><div><label>Action Run Type </label></div></div>");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "card-element");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "w-100");
            builder.OpenComponent<SfDropDownList<ActionRunType, string>>(50);
            // The data source is the list of enum names built in OnParametersSet, while Value and
            // ValueChanged use the ActionRunType enum itself.
            builder.AddComponentParameter(51, "DataSource", (IEnumerable<string>)actionRunTypes);
            builder.AddComponentParameter(52, "Value", UserAction.ActionRunType);
            builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<ActionRunType>(this, value => UserAction.ActionRunType = value));
            builder.AddComponentParameter(54, "ValueExpression", (Expression<Func<ActionRunType>>)(() => UserAction.ActionRunType));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(55, "\n");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "card-group w-50");
            builder.AddMarkupContent(58, "<div class=\"card-header \"><div><label></label></div></div>");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "card-element");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "d-flex align-items-center");

            builder.AddMarkupContent(63, "<div class=\"me-3\">Allow Bulk </div>");
            builder.OpenElement(64, "div");
            builder.OpenComponent<SfSwitch<bool>>(65);
            // Allow Bulk is locked whenever the run type is Single. Disabling only stops input, so
            // an AllowBulk value set before switching to Single stays stored on the action.
            builder.AddComponentParameter(66, "Disabled", UserAction.ActionRunType == ActionRunType.Single);
            builder.AddComponentParameter(67, "Checked", UserAction.AllowBulk);
            builder.AddComponentParameter(68, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UserAction.AllowBulk = value));
            builder.AddComponentParameter(69, "CheckedExpression", (Expression<Func<bool>>)(() => UserAction.AllowBulk));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(70, "\n");
            builder.AddMarkupContent(71, "<div class=\"ms-5 me-3\">Allow Cancel </div>");
            builder.OpenElement(72, "div");
            builder.OpenComponent<SfSwitch<bool>>(73);
            builder.AddComponentParameter(74, "Checked", UserAction.AllowCancel);
            builder.AddComponentParameter(75, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => UserAction.AllowCancel = value));
            builder.AddComponentParameter(76, "CheckedExpression", (Expression<Func<bool>>)(() => UserAction.AllowCancel));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The nested component gets the action's ButtonStyle object. CustomText is passed as true.
        /// </summary>
        private void BuildButtonStyleCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "edit-card");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "card");
            builder.AddMarkupContent(82, "<div class=\"card-header\"><div><label>Button Style : </label></div></div>");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "card-element");
            builder.OpenElement(85, "div");
            builder.OpenComponent<ButtonStyleComponent>(86);
            builder.AddComponentParameter(87, "ButtonStyle", UserAction.ButtonStyle);
            builder.AddComponentParameter(88, "CustomText", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the label editor in a cascading value so components inside it that ask for the
        /// "SuggestionVariables" name receive the suggestion list.
        /// </summary>
        private void BuildDisplayLabelCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "edit-card");
            builder.AddMarkupContent(92, "<div class=\"card-header\"><div><label class=\"d-flex w-100\">Display Label :</label></div></div>");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "card-element");
            builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(95);
            builder.AddComponentParameter(96, "Name", "SuggestionVariables");
            // Recomputed on every render from the solution and the action, restricted by the
            // "DisplayLabel" key list.
            builder.AddComponentParameter(97, "Value", actionEditService.GetSuggestions(Solution, UserAction, new List<string> { "DisplayLabel" }));
            builder.AddComponentParameter(98, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(99, "table");
                content.AddAttribute(100, "class", "table table-sm parameter-table");
                content.AddMarkupContent(101, "<thead><tr><th>Type</th><th>Value</th></tr></thead>");
                content.OpenElement(102, "tbody");
                content.OpenComponent<ParameterRowComponent>(103);
                // May be null here, because this card is rendered before the null check that
                // guards the condition cards.
                content.AddComponentParameter(104, "BSE", SelectedSource);
                content.AddComponentParameter(105, "ValueOnly", true);
                content.AddComponentParameter(106, "Parameter", UserAction.DisplayLabel);
                content.AddComponentParameter(107, "ShowLabel", false);
                content.AddComponentParameter(108, "IsConstraint", false);
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one card for either the visibility or the enable condition. The flag picks which
        /// constraint set and which method caller on the action are read and written, so one
        /// builder serves both cards.
        /// </summary>
        private void BuildConditionCard(RenderTreeBuilder builder, string title, bool isVisibleConstraint)
        {
            // A null set means no constraint is defined. The header button below turns this into
            // either an add or a remove action.
            var constraints = isVisibleConstraint ? UserAction.VisibleConstraints : UserAction.EnableConstraints;

            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "edit-card");
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "card-header");
            builder.OpenElement(113, "div");
            builder.OpenElement(114, "label");
            builder.AddContent(115, title);
            builder.OpenElement(116, "span");
            builder.AddAttribute(117, "class", "ms-3");
            builder.OpenElement(118, "button");
            // Example: with VisibleConstraints null the visibility card shows a green plus that
            // assigns a new empty ConstraintsEditModel; once set, the same spot shows a red cross
            // that assigns null back.
            if (constraints is null)
            {
                builder.AddAttribute(119, "class", "btn btn-sm p-0 text-success");
                // The lambda captures isVisibleConstraint, so each card's button writes only to
                // its own property through SetConstraints.
                builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetConstraints(isVisibleConstraint, new ConstraintsEditModel())));
                builder.AddMarkupContent(121, "<i class=\"fas fa-plus\"></i>");
            }
            else
            {
                builder.AddAttribute(122, "class", "btn btn-sm p-0 text-danger");
                builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetConstraints(isVisibleConstraint, null)));
                builder.AddMarkupContent(124, "<i class=\"fas fa-times\"></i>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(128, "\n");
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "card-element");
            builder.OpenComponent<MethodCallerActionPopupComponent>(131);
            builder.AddComponentParameter(132, "ShowClearButton", true);
            // GetMethodCaller is called again when the event fires rather than when this line
            // runs, so the selection goes to whatever method caller the action holds at that
            // moment.
            builder.AddComponentParameter(133, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, method => OnMethodSelect(GetMethodCaller(isVisibleConstraint), method)));
            // Conditions must come out as true or false, so the popup is limited to methods with a
            // Boolean return type.
            builder.AddComponentParameter(134, "ReturnTypes", new List<ActionVariableTypes?> { ActionVariableTypes.Boolean });
            builder.AddComponentParameter(135, "MethodCallerAction", GetMethodCaller(isVisibleConstraint));
            builder.AddComponentParameter(136, "BSE", SelectedSource);
            // Supplies the editor body as a template. Each value from the popup's context object,
            // including its method-select callback, is passed on unchanged to the edit component.
            builder.AddComponentParameter(137, "EditorContent", (RenderFragment<MethodCallerEditorContext>)(editorContext => content =>
            {
                content.OpenComponent<MethodCallerActionEditComponent>(138);
                content.AddComponentParameter(139, "MethodCallerAction", editorContext.MethodCallerAction);
                content.AddComponentParameter(140, "IsBaseMethodCaller", editorContext.IsBaseMethodCaller);
                content.AddComponentParameter(141, "OnMethodActionSelect", EventCallback.Factory.Create<MethodAction>(this, editorContext.OnMethodActionSelect));
                content.AddComponentParameter(142, "MethodTypes", editorContext.MethodTypes);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(143, "\n");
            // Gets the action cast to its interface plus the same flag, so it can pick the
            // matching constraint set itself.
            builder.OpenComponent<ActionConstraintComponent>(144);
            builder.AddComponentParameter(145, "Action", (IAction)UserAction);
            builder.AddComponentParameter(146, "IsVisibleConstraint", isVisibleConstraint);
            builder.AddComponentParameter(147, "SelectedBSE", SelectedSource);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Publish validation reuses the same popup each time. IsPublish is passed as true and the
        /// header text is fixed.
        /// </summary>
        private void BuildValidationPopup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ActionValidationResultPopupComponent>(187);
            builder.AddComponentParameter(188, "ShowDialog", showValidationPopup);
            builder.AddComponentParameter(189, "Action", (IAction)UserAction);
            builder.AddComponentParameter(190, "IsPublish", true);
            // Clearing the flag here keeps it false after the dialog closes, so a later failed
            // publish or icon click can open the dialog again.
            builder.AddComponentParameter(191, "OnDialogClose", EventCallback.Factory.Create(this, () => showValidationPopup = false));
            builder.AddComponentParameter(192, "HeaderText", "Publish Validation");
            builder.CloseComponent();
        }

        /// <summary>
        /// The one place that maps the card flag to a method caller: true gives VisibilityMethod,
        /// false gives EnableMethod.
        /// </summary>
        private MethodCallerAction GetMethodCaller(bool isVisibleConstraint)
        {
            return isVisibleConstraint ? UserAction.VisibilityMethod : UserAction.EnableMethod;
        }

        /// <summary>
        /// Assigning null removes the condition; passing a new model starts an empty one. No other
        /// checks are made.
        /// </summary>
        private void SetConstraints(bool isVisibleConstraint, ConstraintsEditModel constraints)
        {
            if (isVisibleConstraint)
            {
                UserAction.VisibleConstraints = constraints;
            }
            else
            {
                UserAction.EnableConstraints = constraints;
            }
        }

        /// <summary>
        /// Runs each time the parent supplies parameters and rebuilds the run-type names and the
        /// action list from scratch.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Names come out in the order the enum declares them, for example "Single" among the
            // other members.
            actionRunTypes = Enum.GetNames(typeof(ActionRunType)).ToList();
            ActionList = new List<IAction>();
            // Keeps only the solution's actions whose runtime type is UserAction.
            var list = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
            foreach (var action in list)
            {
                if (action is UserAction)
                {
                    ActionList.Add(action);
                }
            }
            // With no target controller set, SelectedSource is left as it was, so a value picked
            // earlier in the dropdown survives this pass.
            if (!string.IsNullOrEmpty(UserAction.TargetController))
            {
                var controllerList = controllerService.GetControllersList(Solution);
                // Matching is an exact, case-sensitive name comparison. If two controllers share a
                // name, the first one wins. If none matches, SelectedSource also stays unchanged.
                var ctrl = controllerList.FirstOrDefault(x => x.Name == UserAction.TargetController);
                if (ctrl is not null)
                {
                    // The business entity comes from the matched controller's
                    // PelvevanBusinessEntity. That is the source used by the label and condition
                    // editors.
                    SelectedSource = ctrl.PelvevanBusinessEntity.BusinessEntity;
                }
            }

        }

        /// <summary>
        /// Filled in OnParametersSet, so it must run before the first render reads it as the
        /// dropdown's data source.
        /// </summary>
        private List<string> actionRunTypes;
        /// <summary>
        /// Null until a controller is resolved or picked. The condition cards are rendered only
        /// when it is set.
        /// </summary>
        private BusinessEntityEditModel SelectedSource;
        private List<IAction> ActionList;
        /// <summary>
        /// Called from the controller dropdown's entity callback. The new value takes effect on the
        /// re-render that follows the event.
        /// </summary>
        private void SelectSource(BusinessEntityEditModel businessEntityModel)
        {
            SelectedSource = businessEntityModel;
        }
        /// <summary>
        /// Marks the chosen caller as active and stores the selected method's ActionId as its
        /// MethodId. The caller comes from GetMethodCaller, so visibility and enable selections
        /// stay separate.
        /// </summary>
        private void OnMethodSelect(MethodCallerAction methodCallerAction, MethodAction methodAction)
        {
            methodCallerAction.IsActive = true;
            methodCallerAction.MethodId = methodAction.ActionId;
        }
        /// <summary>
        /// Runs validation and, on success, marks the action published and shows a toast. On
        /// failure it clears Published and opens the popup. Either way it resets isLoading at the
        /// end.
        /// </summary>
        private async Task Publish()
        {
            // StateHasChanged asks for a render with the spinner visible before validation starts.
            isLoading = true;
            StateHasChanged();
            if (Validate())
            {
                UserAction.Published = true;
                toastService.ShowSuccess($"Action published");

            }
            else
            {
                // Set to false explicitly, even though this button is shown only while the action
                // is unpublished.
                UserAction.Published = false;
                showValidationPopup = true;
            }
            // Reset after both branches so the red icon or check appears again on the render that
            // follows the click handler.
            isLoading = false;

        }
        /// <summary>
        /// Passes only when no validation result holds an entry of type Validation or Error. An
        /// empty result list passes.
        /// </summary>
        private bool Validate()
        {
            var result = actionService.ValidateAction(Solution, UserAction);
            foreach (var res in result)
            {
                // Example: with two results, where the first has only entries of some other type
                // and the second has one Validation entry, the first is skipped and the second
                // makes this return false at once.
                if (res.Errors.Any(x => x.ErrorType == ErrorType.Validation || x.ErrorType == ErrorType.Error))
                {
                    return false;
                }
            }
            // Reached only if every result was free of Validation and Error entries, so entries of
            // any other error type never block publishing.
            return true;
        }

    }
}
