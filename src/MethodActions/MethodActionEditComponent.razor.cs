/*
 * Edits one method action in a code-built Blazor component: its group, its interactive and
 * published state, caching, input parameters and return parameters. Each render emits five cards
 * and five Syncfusion dialogs, and each dialog's visibility comes from a bool field that the event
 * handlers set. OnParametersSet loads every action in the solution and derives from them the
 * method actions, the group names, the callers of this method and its return actions. Those lists
 * drive type locking, the delete warnings and the interactive and unpublish checks. Edits are
 * written straight into the MethodAction parameter; the only save call here is in GoToAction.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using Pelvevan.Core;
using Pelvevan.Services.EditorServices;
using Pelvevan.Blazor.Editor.Components.General.Dropdowns;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Pelvevan.Blazor.Editor.Components.Solution.BusinessEntityComp;
using Pelvevan.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.MethodActions
{

    /// <summary>
    /// Holds only UI state; the action being edited arrives as the MethodAction parameter and is
    /// changed in place by every binding below.
    /// </summary>
    public class MethodActionEditComponent : PelvevanSolutionComponentBase
    {
#nullable disable

        /// <summary>
        /// Shows a popup for deleting a required variable.
        /// </summary>
        bool showRequiredDeletePopup = false;

        /// <summary>
        /// Gets or sets the meta information for the action that needs to be deleted.
        /// </summary>
        ActionVariableMeta deleteRequiredMeta;


        /// <summary>
        /// Same as Required
        /// </summary>
        bool showReturnDeletePopup = false;

        /// <summary>
        /// Same as Required
        /// </summary>
        ActionVariableMeta deleteReturnMeta;

        /// <summary>
        /// existing Method Actions
        /// </summary>
        List<MethodAction> MethodActionList;

        /// <summary>
        /// Gets the Method call caller actions names for each Required variable.
        /// </summary>
        List<MethodCallerAction> MethodCallerActionsList = new();

        /// <summary>
        /// Gets or sets a value indicating whether the publish validation popup is shown.
        /// </summary>
        bool showValidationPopup = false;

        /// <summary>
        /// Gets or sets a value indicating whether the component is in a loading state.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Gets or sets all of the defined Pelvevan Actions in the solution.
        /// </summary>
        List<IAction> PelvevanActions;

        /// <summary>
        /// Gets or sets the list of return actions.
        /// </summary>
        List<ReturnAction> returnActions;

        /// <summary>
        /// Gets or sets the group names offered in the group selection.
        /// </summary>
        IEnumerable<string> ActionGroupsList;

        #region Interactive

        /// <summary>
        /// A bool value to indicate if interactive popup is shown or not.
        /// </summary>
        bool interactivePopup = false;

        /// <summary>
        /// A bool value to indicate whether the interactive popup was opened for enabling Interactive mode.
        /// </summary>
        bool isInteractive = false;

        /// <summary>
        /// List of none interactive parent actions
        /// </summary>
        List<MethodAction> noneInteractiveParentActions;

        /// <summary>
        /// List of interactive actions
        /// </summary>
        List<HasInterActiveActionsLog> InteractiveActionLogs = new();

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether to show the navigation validation popup.
        /// </summary>
        bool navigationPopup = false;

        /// <summary>
        /// Gets or sets the IAction instance used for navigation.
        /// </summary>
        IAction navigateAction;

        /// <summary>
        /// Gets or sets the URL used for navigation.
        /// </summary>
        string navigationUrl = "";

        /// <summary>
        /// Parameter types offered by the default-value editor of an optional input, so a default
        /// can only be an object value or a plain value.
        /// </summary>
        readonly IReadOnlyCollection<PelvevanParameterType> defaultParameterTypes = new[]
        {
            PelvevanParameterType.ObjectValue,
            PelvevanParameterType.Value
        };

        #region unPublish

        /// <summary>
        /// Gets or sets a list of errors that occurred during the unpublishing process.
        /// </summary>
        List<string> unPublishError = new List<string>();

        /// <summary>
        /// Gets or sets a value indicating whether the unpublish popup is visible.
        /// </summary>
        bool unPublishPopup = false;

        /// <summary>
        /// Gets or sets a list of IActions that are to be unpublished.
        /// </summary>
        List<IAction> unPublishMethod;

        #endregion

        /// <summary>
        /// Gets or sets the MethodAction object.
        /// </summary>
        [Parameter]
        public MethodAction MethodAction { get; set; }

        /// <summary>
        /// Gets or sets the NodeGraphEditState instance used for cascading parameters.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditorState { get; set; }


        /// <summary>
        /// NavigationManager instance used for navigating between pages in the Blazor application.
        /// </summary>
        [Inject]
        NavigationManager navManager { get; set; }

        /// <summary>
        /// Fills the list of interactive items that block UnInteractivate.
        /// </summary>
        [Inject]
        IActionsValidationHandler actionValidationHandler { get; set; }

        /// <summary>
        /// Supplies the solution configuration whose Actions list seeds every lookup in
        /// OnParametersSet.
        /// </summary>
        [Inject]
        ISolutionService solutionService { get; set; }

        /// <summary>
        /// Shows the success toasts after the interactive flag changes and after a successful
        /// publish.
        /// </summary>
        [Inject]
        IToastService toastService { get; set; }

        /// <summary>
        /// Finds return actions, code-editor suggestions and the actions that use this method.
        /// </summary>
        [Inject]
        IActionEditService actionEditService { get; set; }

        /// <summary>
        /// Turns the method actions into the group names offered in the group combo box.
        /// </summary>
        [Inject]
        IActionService actionService { get; set; }

        /// <summary>
        /// Renders the edit cards and the dialogs of the method action.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Cards come first, then dialogs; every dialog is in the tree on each render, so
            // opening one only means setting its bool field and letting the component re-render
            // after the handler.
            BuildGroupCard(builder);
            BuildStateCard(builder);
            BuildCacheCard(builder);
            BuildInputParametersCard(builder);
            BuildReturnParametersCard(builder);
            BuildValidationPopup(builder);
            BuildRequiredDeleteDialog(builder);
            BuildReturnDeleteDialog(builder);
            BuildInteractiveDialog(builder);
            BuildNavigationDialog(builder);
            BuildUnPublishDialog(builder);
        }

        /// <summary>
        /// Renders the group name selection.
        /// </summary>
        void BuildGroupCard(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match frames between
            // renders; inside loops the same numbers repeat for each item.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><div><label>Group Name </label></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-element");
            builder.OpenElement(5, "div");
            // A combo box rather than a drop-down list, so a group name not yet in
            // ActionGroupsList can also be typed in.
            builder.OpenComponent<SfComboBox<string, string>>(6);
            builder.AddComponentParameter(7, "DataSource", ActionGroupsList);
            builder.AddComponentParameter(8, "Placeholder", "Group Name");
            builder.AddComponentParameter(9, "Value", MethodAction.GroupName);
            // The new value goes straight onto the edited action; nothing is persisted at this
            // point.
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => MethodAction.GroupName = value));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => MethodAction.GroupName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the interactive and publish switches.
        /// </summary>
        void BuildStateCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "edit-card");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row-flex");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-group w-50");
            builder.AddMarkupContent(19, "<div class=\"card-header \"><div><label></label></div></div>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card-element");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "d-flex align-items-center");
            // Shows the button that moves to the other state: UnInteractivate when the action is
            // interactive, Interactivate when it is not, each followed by a status icon.
            if (MethodAction.IsUserInteractive)
            {
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "class", "btn btn-warning me-3");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UnInteractivate));
                builder.AddContent(27, "UnInteractive");
                builder.CloseElement();
                builder.AddMarkupContent(28, "<i class=\"fas fa-check-circle text-success\" title=\"Action is User Interactive\"></i>");
            }
            else
            {
                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "class", "btn btn-primary me-3");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Interactivate));
                builder.AddContent(32, "Interactive");
                builder.CloseElement();
                builder.AddMarkupContent(33, "<i class=\"fas fa-times-circle text-danger\" title=\"Action is not User Interactive\"></i>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "card-group w-50");
            builder.AddMarkupContent(37, "<div class=\"card-header \"><div><label></label></div></div>");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "card-element");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "d-flex align-items-center");
            // A published action shows Unpublish; an unpublished one shows Publish next to either
            // a spinner while isLoading or a red icon.
            if (MethodAction.Published)
            {
                builder.OpenElement(42, "button");
                builder.AddAttribute(43, "class", "btn btn-primary me-3");
                builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UnPublish));
                builder.AddContent(45, "Unpublish");
                builder.CloseElement();
                builder.AddMarkupContent(46, "<i class=\"fas fa-check-circle text-success hand\"></i>");
            }
            else
            {
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "btn btn-success me-3");
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Publish));
                builder.AddContent(50, "Publish");
                builder.CloseElement();
                builder.OpenElement(52, "div");
                if (isLoading)
                {
                    builder.AddMarkupContent(53, "<div class=\"loader-spinner text-primary\"></div>");
                }
                else
                {
                    builder.OpenElement(54, "i");
                    builder.AddAttribute(55, "class", "fas fa-times-circle text-danger hand");
                    // The red icon reopens the validation popup with the action as it is now; it
                    // does not run Validate itself.
                    builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showValidationPopup = true));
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
        /// Renders the cache settings.
        /// </summary>
        void BuildCacheCard(RenderTreeBuilder builder)
        {
            // The first row holds the cache switch and, only while caching is on, the cache type;
            // the cache time is a second row below it.
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "edit-card");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "row-flex");

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "card-group w-50");
            builder.AddMarkupContent(64, "<div class=\"card-header \"><div><label>Cache Setting</label></div></div>");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "card-element");
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "d-flex");
            builder.AddMarkupContent(69, "<div class=\"me-3\">Enable Cache </div>");
            builder.OpenElement(70, "div");
            builder.OpenComponent<SfSwitch<bool>>(71);
            builder.AddComponentParameter(72, "Checked", MethodAction.EnableCache);
            builder.AddComponentParameter(73, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => MethodAction.EnableCache = value));
            builder.AddComponentParameter(74, "CheckedExpression", (Expression<Func<bool>>)(() => MethodAction.EnableCache));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "card-group w-50");
            builder.AddMarkupContent(78, "<div class=\"card-header\"><div><label></label></div></div>");
            if (MethodAction.EnableCache)
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "card-element");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "d-flex");
                builder.AddMarkupContent(83, "<div class=\"me-3 d-flex align-items-center\">Cache Type </div>");
                builder.OpenElement(84, "div");
                builder.OpenComponent<SfDropDownList<CachingType, string>>(85);
                // The items are the enum names as strings while Value and ValueChanged use
                // CachingType, which is why the drop-down is typed with CachingType as value and
                // string as item.
                builder.AddComponentParameter(86, "DataSource", Enum.GetNames(typeof(CachingType)).ToList());
                builder.AddComponentParameter(87, "Value", MethodAction.CachingType);
                builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<CachingType>(this, value => MethodAction.CachingType = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            // Turning the cache switch off hides both the type and the time controls, but
            // CachingType and CacheTime keep their last values on the action.
            if (MethodAction.EnableCache)
            {
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "card-element mt-2");
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "d-flex");
                builder.AddMarkupContent(91, "<div class=\"me-3 d-flex align-items-center\">Cache Time </div>");
                builder.OpenElement(92, "div");
                builder.OpenComponent<SfTimePicker<TimeSpan>>(93);
                // The time picker offers times in steps of 5 and shows them in the hh-mm format;
                // the picked TimeSpan is stored as the cache time.
                builder.AddComponentParameter(94, "Step", 5);
                builder.AddComponentParameter(95, "Format", "hh-mm");
                builder.AddComponentParameter(96, "Value", MethodAction.CacheTime);
                builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<TimeSpan>(this, value => MethodAction.CacheTime = value));
                builder.AddComponentParameter(98, "ValueExpression", (Expression<Func<TimeSpan>>)(() => MethodAction.CacheTime));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the table of input parameters.
        /// </summary>
        void BuildInputParametersCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "edit-card");
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "card-header");
            builder.OpenElement(104, "div");
            builder.OpenElement(105, "label");
            builder.AddMarkupContent(106, "Input Parameters : ");
            builder.OpenElement(107, "span");
            builder.AddAttribute(108, "class", "ms-2");
            builder.OpenElement(109, "button");
            builder.AddAttribute(110, "class", "btn btn-sm p-0 text-success");
            // A new input starts with no type and as required, so it shows no default-value editor
            // until it is switched to optional and given a type that supports a default.
            builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MethodAction.RequiredIncomingVariablesMeta.Add(new ActionVariableMeta(MethodAction) { Type = null, IsRequired = true })));
            builder.AddMarkupContent(112, "<i class=\"fas fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "card-element");
            // With no inputs only the empty card element is rendered, without a table header.
            if (MethodAction.RequiredIncomingVariablesMeta.Count > 0)
            {
                builder.OpenElement(116, "div");
                builder.OpenElement(117, "table");
                builder.AddAttribute(118, "class", "table");
                // Six columns whose widths add up to 100%; the fourth and fifth, 14% and 16%, sit
                // under the single Default value header that spans two columns.
                builder.AddMarkupContent(119, "<colgroup><col style=\"width: 25%;\"><col style=\"width: 15%;\"><col style=\"width: 25%;\"><col style=\"width: 14%;\"><col style=\"width: 16%;\"><col style=\"width: 5%;\"></colgroup>");
                builder.AddMarkupContent(120, "<thead><tr><th>Name</th><th>Requirement</th><th>Type</th><th colspan=\"2\">Default value</th><th></th></tr></thead>");
                builder.OpenElement(121, "tbody");
                // Every row binds to the ActionVariableMeta object itself, so changes in the row
                // go straight into RequiredIncomingVariablesMeta.
                foreach (var actionMeta in MethodAction.RequiredIncomingVariablesMeta)
                {
                    builder.OpenElement(122, "tr");

                    builder.OpenElement(123, "td");
                    builder.AddAttribute(124, "class", "align-middle");
                    builder.OpenComponent<SfTextBox>(125);
                    builder.AddComponentParameter(126, "Value", actionMeta.Name);
                    // Input names go through RequiredParameterNameChanged, while return names
                    // below bind directly to the Name property.
                    builder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<string>(this, args => RequiredParameterNameChanged(args, actionMeta)));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(129, "td");
                    builder.AddAttribute(130, "class", "align-middle");
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "class", "d-flex align-items-center gap-2");
                    builder.OpenComponent<SfSwitch<bool>>(133);
                    builder.AddComponentParameter(134, "Checked", actionMeta.IsRequired);
                    // Goes through SetInputRequirement so that switching to required also drops
                    // any default value.
                    builder.AddComponentParameter(135, "CheckedChanged", EventCallback.Factory.Create<bool>(this, isRequired => SetInputRequirement(actionMeta, isRequired)));
                    builder.CloseComponent();
                    builder.OpenElement(137, "span");
                    builder.AddContent(138, actionMeta.IsRequired ? "Required" : "Optional");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(140, "td");
                    builder.AddAttribute(141, "class", "align-middle");
                    builder.OpenElement(142, "div");
                    builder.AddAttribute(143, "class", "d-flex align-items-center");
                    builder.OpenElement(144, "div");
                    builder.OpenComponent<VariableTypeSelectionDropdownComponent>(145);
                    // Computed on every render for each row; the type is locked while any caller
                    // of this method passes a non-empty value for a parameter with the same name
                    // and source action.
                    builder.AddComponentParameter(146, "Enable", EnableRequiredTypes(actionMeta));
                    builder.AddComponentParameter(147, "Value", actionMeta.Type);
                    builder.AddComponentParameter(148, "ValueChanged", EventCallback.Factory.Create<ActionVariableTypes?>(this, value => actionMeta.Type = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    // The business entity picker shows only for business-entity types, and it
                    // follows the same lock as the type drop-down.
                    if (actionMeta.Type.HasValue && ActionVariableMeta.IsBusinessEntityType(actionMeta.Type.Value))
                    {
                        builder.OpenElement(149, "div");
                        builder.OpenComponent<BusinessEntityDropDownComponent>(150);
                        builder.AddComponentParameter(151, "Enabled", EnableRequiredTypes(actionMeta));
                        builder.AddComponentParameter(152, "Value", actionMeta.BusinessEntityName);
                        builder.AddComponentParameter(153, "ValueChanged", EventCallback.Factory.Create<string>(this, value => actionMeta.BusinessEntityName = value));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    // Example: an optional input whose type supports a method default gets the
                    // editor; a required input, or one of an unsupported type, gets the two blank
                    // cells from the else branch.
                    if (!actionMeta.IsRequired && ActionVariableMeta.SupportsMethodInputDefault(actionMeta.Type))
                    {
                        // The suggestions are cascaded under the name SuggestionVariables so that
                        // the parameter row nested inside can read them.
                        builder.OpenComponent<CascadingValue<List<MonacoSuggestionModel>>>(154);
                        builder.AddComponentParameter(155, "Name", "SuggestionVariables");
                        // Called for each row on each render, so the service is asked for
                        // suggestions once per optional input every time the table renders.
                        builder.AddComponentParameter(156, "Value", GetDefaultSuggestions());
                        builder.AddComponentParameter(157, "ChildContent", (RenderFragment)(defaultValue =>
                        {
                            defaultValue.OpenComponent<ParameterRowComponent>(158);
                            defaultValue.AddComponentParameter(159, "ValueOnly", false);
                            defaultValue.AddComponentParameter(160, "IsNotRow", true);
                            defaultValue.AddComponentParameter(161, "IsConstraint", false);
                            // GetDefaultValue creates the default on first use, so rendering an
                            // optional input here is what gives it an ObjectValue default.
                            defaultValue.AddComponentParameter(162, "Parameter", GetDefaultValue(actionMeta));
                            defaultValue.AddComponentParameter(163, "ShowLabel", false);
                            defaultValue.AddComponentParameter(164, "Action", MethodAction);
                            defaultValue.AddComponentParameter(165, "AllowedParameterTypes", defaultParameterTypes);
                            defaultValue.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        // Two empty cells keep the row aligned with the two columns under the
                        // Default value header.
                        builder.AddMarkupContent(166, "<td class=\"align-middle\"></td><td class=\"align-middle\"></td>");
                    }

                    builder.OpenElement(167, "td");
                    builder.AddAttribute(168, "class", "align-middle text-center");
                    builder.OpenElement(169, "button");
                    builder.AddAttribute(170, "class", "btn btn-sm p-0 text-danger");
                    // Deletion goes through ConfirmRequiredDelete, which asks first only when this
                    // method has callers.
                    builder.AddAttribute(171, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmRequiredDelete(actionMeta)));
                    builder.AddMarkupContent(172, "<i class=\"fas fa-trash\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the table of return parameters.
        /// </summary>
        void BuildReturnParametersCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "edit-card");
            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "class", "card-header");
            builder.OpenElement(178, "div");
            builder.OpenElement(179, "label");
            builder.AddMarkupContent(180, "Return Parameters : ");
            builder.OpenElement(181, "span");
            builder.AddAttribute(182, "class", "ms-2");
            builder.OpenElement(183, "button");
            builder.AddAttribute(184, "class", "btn btn-sm p-0 text-success");
            // Return entries start the same way as inputs, with no type and IsRequired set.
            builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MethodAction.ReturnVariablesMeta.Add(new ActionVariableMeta(MethodAction) { Type = null, IsRequired = true })));
            builder.AddMarkupContent(186, "<i class=\"fas fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(188, "div");
            builder.AddAttribute(189, "class", "card-element");
            // With no return parameters only the empty card element is rendered.
            if (MethodAction.ReturnVariablesMeta.Count > 0)
            {
                builder.OpenElement(190, "div");
                builder.OpenElement(191, "table");
                builder.AddAttribute(192, "class", "table");
                builder.AddMarkupContent(193, "<thead><tr><th width=\"35%\">Name</th><th width=\"5%\"></th><th width=\"55%\">Type</th><th width=\"5%\"></th></tr></thead>");
                builder.OpenElement(194, "tbody");
                // Each row binds straight to its ActionVariableMeta, so edits land in
                // ReturnVariablesMeta at once.
                foreach (var actionMeta in MethodAction.ReturnVariablesMeta)
                {
                    builder.OpenElement(195, "tr");

                    builder.OpenElement(196, "td");
                    builder.OpenComponent<SfTextBox>(197);
                    builder.AddComponentParameter(198, "Value", actionMeta.Name);
                    builder.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<string>(this, value => actionMeta.Name = value));
                    builder.AddComponentParameter(200, "ValueExpression", (Expression<Func<string>>)(() => actionMeta.Name));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.AddMarkupContent(201, "<td></td>");

                    builder.OpenElement(202, "td");
                    builder.OpenElement(203, "div");
                    builder.AddAttribute(204, "class", "d-flex");
                    builder.OpenElement(205, "div");
                    builder.OpenComponent<VariableTypeSelectionDropdownComponent>(206);
                    // The type is locked while any return action in this method gives a non-empty
                    // value for a return parameter with the same name and source action.
                    builder.AddComponentParameter(207, "Enable", EnableReturnTypes(actionMeta));
                    builder.AddComponentParameter(208, "Value", actionMeta.Type);
                    builder.AddComponentParameter(209, "ValueChanged", EventCallback.Factory.Create<ActionVariableTypes?>(this, value => actionMeta.Type = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    if (actionMeta.Type.HasValue)
                    {
                        // The three business-entity kinds get an entity picker, Lookup gets a
                        // lookup picker, and every other type gets no second control.
                        switch (actionMeta.Type.Value)
                        {
                            case ActionVariableTypes.BusinessEntity:
                            case ActionVariableTypes.BusinessEntityList:
                            case ActionVariableTypes.BusinessEntityPagedList:
                                builder.OpenElement(210, "div");
                                builder.OpenComponent<BusinessEntityDropDownComponent>(211);
                                builder.AddComponentParameter(212, "Value", actionMeta.BusinessEntityName);
                                builder.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<string>(this, value => actionMeta.BusinessEntityName = value));
                                builder.CloseComponent();
                                builder.CloseElement();
                                break;
                            case ActionVariableTypes.Lookup:
                                builder.OpenElement(214, "div");
                                builder.AddAttribute(215, "class", "d-flex");
                                builder.OpenComponent<LookupDropDownComponent>(216);
                                builder.AddComponentParameter(217, "IsRequired", false);
                                builder.AddComponentParameter(218, "Value", actionMeta.LookupName);
                                // Passed as a plain Action<string> rather than an EventCallback,
                                // so picking a lookup only sets LookupName and does not by itself
                                // re-render this component.
                                builder.AddComponentParameter(219, "ValueChanged", new System.Action<string>(value => actionMeta.LookupName = value));
                                builder.CloseComponent();
                                builder.CloseElement();
                                break;
                        }
                    }
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(221, "td");
                    builder.OpenElement(222, "button");
                    builder.AddAttribute(223, "class", "btn btn-sm p-0 text-danger");
                    // ConfirmReturnDelete removes the entry directly, without going through the
                    // return delete dialog.
                    builder.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmReturnDelete(actionMeta)));
                    builder.AddMarkupContent(225, "<i class=\"fas fa-trash\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the popup with the publish validation results.
        /// </summary>
        void BuildValidationPopup(RenderTreeBuilder builder)
        {
            // Shows the validation results for this action in publish mode; closing it clears
            // showValidationPopup so the next render hides it again.
            builder.OpenComponent<ActionValidationResultPopupComponent>(227);
            builder.AddComponentParameter(228, "ShowDialog", showValidationPopup);
            builder.AddComponentParameter(229, "Action", MethodAction);
            builder.AddComponentParameter(230, "IsPublish", true);
            builder.AddComponentParameter(231, "OnDialogClose", EventCallback.Factory.Create(this, () => showValidationPopup = false));
            builder.AddComponentParameter(232, "HeaderText", "Publish Validation");
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the warning dialog shown before deleting a required parameter.
        /// </summary>
        void BuildRequiredDeleteDialog(RenderTreeBuilder builder)
        {
            // Modal warning listing the callers that would be affected by deleting a required
            // input; it closes on Escape, on the close icon, on an overlay click and on Cancel.
            builder.OpenComponent<SfDialog>(234);
            builder.AddComponentParameter(235, "CloseOnEscape", true);
            builder.AddComponentParameter(236, "IsModal", true);
            builder.AddComponentParameter(237, "ShowCloseIcon", true);
            builder.AddComponentParameter(238, "Width", "40%");
            // Two-way binding: a close done by the dialog itself writes false back into
            // showRequiredDeletePopup.
            builder.AddComponentParameter(239, "Visible", showRequiredDeletePopup);
            builder.AddComponentParameter(240, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showRequiredDeletePopup = value));
            builder.AddAttribute(241, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(242);
                dialog.AddComponentParameter(243, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => showRequiredDeletePopup = false));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(245);
                dialog.AddAttribute(246, "Header", (RenderFragment)(header => header.AddContent(247, "Delete Warning")));
                dialog.AddAttribute(248, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(249, "div");
                    content.OpenElement(250, "div");
                    content.AddMarkupContent(251, "Deleting Required Parameter will delete this parameter in every MethodCallerAction that call ");
                    content.AddContent(252, MethodAction.Name);
                    content.AddMarkupContent(253, " MethodAction. MethodCallerAction list :");
                    content.CloseElement();
                    content.OpenElement(255, "ul");
                    content.AddAttribute(256, "class", "mt-1");
                    // Each caller is shown as its name in italics, followed by the name of the
                    // top-level action that contains it, as found by MainActionName.
                    foreach (var caller in MethodCallerActionsList)
                    {
                        content.OpenElement(257, "li");
                        content.OpenElement(258, "i");
                        content.AddContent(259, caller.Name);
                        content.CloseElement();
                        content.AddContent(260, " in ");
                        content.OpenElement(261, "b");
                        // Looked up for each caller on each render by scanning all the solution
                        // actions.
                        content.AddContent(262, MainActionName(caller));
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(264);
                dialog.AddAttribute(265, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(266);
                    buttons.AddComponentParameter(267, "IsPrimary", true);
                    // The lambda reads deleteRequiredMeta when it is clicked, so it deletes the
                    // input recorded by the most recent ConfirmRequiredDelete.
                    buttons.AddComponentParameter(268, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRequiredParameter(deleteRequiredMeta)));
                    buttons.AddAttribute(269, "ChildContent", (RenderFragment)(text => text.AddContent(270, "Delete")));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(272);
                    buttons.AddComponentParameter(273, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showRequiredDeletePopup = false));
                    buttons.AddAttribute(274, "ChildContent", (RenderFragment)(text => text.AddContent(275, "Cancel")));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the warning dialog shown before deleting a return parameter.
        /// </summary>
        void BuildReturnDeleteDialog(RenderTreeBuilder builder)
        {
            // Same layout as the required-parameter dialog, with visibility taken from
            // showReturnDeletePopup and the same caller list shown.
            builder.OpenComponent<SfDialog>(277);
            builder.AddComponentParameter(278, "CloseOnEscape", true);
            builder.AddComponentParameter(279, "IsModal", true);
            builder.AddComponentParameter(280, "ShowCloseIcon", true);
            builder.AddComponentParameter(281, "Width", "40%");
            builder.AddComponentParameter(282, "Visible", showReturnDeletePopup);
            builder.AddComponentParameter(283, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showReturnDeletePopup = value));
            builder.AddAttribute(284, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(285);
                dialog.AddComponentParameter(286, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => showRequiredDeletePopup = false));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(288);
                dialog.AddAttribute(289, "Header", (RenderFragment)(header => header.AddContent(290, "Delete Warning")));
                dialog.AddAttribute(291, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(292, "div");
                    content.OpenElement(293, "div");
                    content.AddMarkupContent(294, "Deleting Return Parameter will delete this parameter in every MethodCallerAction that call ");
                    content.AddContent(295, MethodAction.Name);
                    content.AddMarkupContent(296, " MethodAction. MethodCallerAction list :");
                    content.CloseElement();
                    content.OpenElement(298, "ul");
                    content.AddAttribute(299, "class", "mt-1");
                    foreach (var caller in MethodCallerActionsList)
                    {
                        content.OpenElement(300, "li");
                        content.OpenElement(301, "i");
                        content.AddContent(302, caller.Name);
                        content.CloseElement();
                        content.AddContent(303, " in ");
                        content.OpenElement(304, "b");
                        content.AddContent(305, MainActionName(caller));
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(307);
                dialog.AddAttribute(308, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(309);
                    buttons.AddComponentParameter(310, "IsPrimary", true);
                    buttons.AddComponentParameter(311, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRequiredParameter(deleteRequiredMeta)));
                    buttons.AddAttribute(312, "ChildContent", (RenderFragment)(text => text.AddContent(313, "Delete")));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(315);
                    buttons.AddComponentParameter(316, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showReturnDeletePopup = false));
                    buttons.AddAttribute(317, "ChildContent", (RenderFragment)(text => text.AddContent(318, "Cancel")));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the dialog listing why the interactive mode cannot be changed.
        /// </summary>
        void BuildInteractiveDialog(RenderTreeBuilder builder)
        {
            // One dialog serves both directions; isInteractive chooses the message and which of
            // the two lists is shown.
            builder.OpenComponent<SfDialog>(320);
            builder.AddComponentParameter(321, "AllowDragging", true);
            builder.AddComponentParameter(322, "CloseOnEscape", true);
            builder.AddComponentParameter(323, "IsModal", true);
            builder.AddComponentParameter(324, "ShowCloseIcon", true);
            builder.AddComponentParameter(325, "Width", "700px");
            builder.AddComponentParameter(326, "MinHeight", "600px");
            builder.AddComponentParameter(327, "CssClass", "interactive_dialog");
            builder.AddComponentParameter(328, "Visible", interactivePopup);
            builder.AddComponentParameter(329, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => interactivePopup = value));
            builder.AddAttribute(330, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(331);
                dialog.AddComponentParameter(332, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => interactivePopup = false));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(334);
                dialog.AddAttribute(335, "Header", (RenderFragment)(header => header.AddContent(336, "Interactive Actions Warning")));
                dialog.AddAttribute(337, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(338, "div");
                    content.AddAttribute(339, "class", "validation-content");
                    content.OpenElement(340, "div");
                    content.AddAttribute(341, "class", "warning-title mt-2 mb-2");
                    // True means Interactivate found non-interactive callers; false means
                    // UnInteractivate found interactive items inside this method.
                    content.AddContent(342, isInteractive
                        ? "This method is used inside another non-interactive method.You must first make the parent method interactive."
                        : "This method contains interactive actions. .You must remove or fix these actions before disabling Interactive mode.”");
                    content.CloseElement();
                    content.OpenElement(344, "div");
                    content.AddAttribute(345, "class", "validation-list");
                    content.OpenElement(346, "ul");
                    if (isInteractive)
                    {
                        foreach (var action in noneInteractiveParentActions)
                        {
                            content.OpenElement(347, "li");
                            content.AddAttribute(348, "class", "mb-2");
                            content.OpenElement(349, "div");
                            content.AddAttribute(350, "class", "d-flex justify-content-between");
                            content.OpenElement(351, "div");
                            content.OpenElement(352, "b");
                            content.OpenElement(353, "span");
                            content.AddContent(354, "(");
                            content.AddContent(355, action.DisplayName);
                            content.AddContent(356, ")");
                            content.CloseElement();
                            content.CloseElement();
                            content.AddMarkupContent(357, " ");
                            content.OpenElement(358, "i");
                            content.OpenElement(359, "b");
                            content.AddContent(360, action.Name);
                            content.CloseElement();
                            content.CloseElement();
                            content.AddMarkupContent(362, "<span> is none Interactive action</span>");
                            content.CloseElement();
                            content.OpenElement(364, "div");
                            content.AddAttribute(365, "class", "ms-2");
                            content.AddAttribute(366, "title", "Go to Action");
                            content.AddAttribute(367, "style", "cursor:pointer;");
                            content.OpenElement(368, "i");
                            content.AddAttribute(369, "class", "fas fa-sign-out-alt text-warning");
                            // The cast picks the IAction overload, which builds a URL that opens
                            // the parent method in its own editor.
                            content.AddAttribute(370, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationValidation((IAction)action)));
                            content.CloseElement();
                            content.CloseElement();
                            content.CloseElement();
                            content.CloseElement();
                        }
                    }
                    else
                    {
                        // Each log names an interactive action, and for items that are not method
                        // actions also the parent action that holds them.
                        foreach (var actionLog in InteractiveActionLogs)
                        {
                            content.OpenElement(371, "li");
                            content.AddAttribute(372, "class", "mb-2");
                            content.OpenElement(373, "div");
                            content.AddAttribute(374, "class", "d-flex justify-content-between");
                            content.OpenElement(375, "div");
                            // A method action is reported by itself; any other item is reported
                            // together with the name of its ParentAction.
                            if (actionLog.Action is MethodAction)
                            {
                                content.OpenElement(376, "span");
                                content.OpenElement(377, "b");
                                content.AddContent(378, "(" + actionLog.Action.DisplayName + ") " + actionLog.Action.Name);
                                content.CloseElement();
                                content.CloseElement();
                                content.AddMarkupContent(380, "<span> is Interactive method action </span>");
                            }
                            else
                            {
                                content.OpenElement(381, "span");
                                content.OpenElement(382, "b");
                                content.AddContent(383, "(" + actionLog.Action.DisplayName + ") " + actionLog.Action.Name);
                                content.CloseElement();
                                content.CloseElement();
                                content.AddMarkupContent(385, "<span> is Interactive item in </span>");
                                content.OpenElement(386, "span");
                                content.OpenElement(387, "b");
                                content.OpenElement(388, "i");
                                content.AddContent(389, actionLog.ParentAction.Name);
                                content.CloseElement();
                                content.CloseElement();
                                content.CloseElement();
                            }
                            content.CloseElement();
                            content.OpenElement(391, "div");
                            content.AddAttribute(392, "class", "ms-2");
                            content.AddAttribute(393, "title", "Go to Action");
                            content.AddAttribute(394, "style", "cursor:pointer;");
                            content.OpenElement(395, "i");
                            content.AddAttribute(396, "class", "fas fa-sign-out-alt text-warning");
                            // The log overload opens the parent action and focuses the logged
                            // item, unless the item is itself a method action.
                            content.AddAttribute(397, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationValidation(actionLog)));
                            content.CloseElement();
                            content.CloseElement();
                            content.CloseElement();
                            content.CloseElement();
                        }
                    }
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(399);
                dialog.AddAttribute(400, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(401);
                    buttons.AddComponentParameter(402, "IsPrimary", true);
                    buttons.AddComponentParameter(403, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => interactivePopup = false));
                    buttons.AddAttribute(404, "ChildContent", (RenderFragment)(text => text.AddContent(405, "Ok")));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the dialog asking whether to save before navigating to another action.
        /// </summary>
        void BuildNavigationDialog(RenderTreeBuilder builder)
        {
            // Shown before leaving the editor: Save saves and then navigates, Discard navigates
            // without saving, and Cancel only closes the dialog.
            builder.OpenComponent<SfDialog>(407);
            builder.AddComponentParameter(408, "CloseOnEscape", true);
            builder.AddComponentParameter(409, "IsModal", true);
            builder.AddComponentParameter(410, "ShowCloseIcon", true);
            builder.AddComponentParameter(411, "Width", "40%");
            builder.AddComponentParameter(412, "Visible", navigationPopup);
            builder.AddComponentParameter(413, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => navigationPopup = value));
            builder.AddAttribute(414, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(415);
                dialog.AddComponentParameter(416, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => navigationPopup = false));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(418);
                dialog.AddAttribute(419, "Header", (RenderFragment)(header => header.AddContent(420, "Action Navigation Warning")));
                dialog.AddAttribute(421, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(422, "div");
                    // The name comes from navigateAction, which each NavigationValidation overload
                    // sets together with navigationPopup.
                    content.AddContent(423, "Navigate to " + navigateAction.Name + " action will discard unsaved configurations . would you like to save then Navigate to desired action ?");
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(425);
                dialog.AddAttribute(426, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(427);
                    buttons.AddComponentParameter(428, "IsPrimary", true);
                    // Save calls GoToAction(true), which saves this action through the editor
                    // state before the page is left.
                    buttons.AddComponentParameter(429, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(true)));
                    buttons.AddAttribute(430, "ChildContent", (RenderFragment)(text => text.AddContent(431, "Save")));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(433);
                    buttons.AddComponentParameter(434, "IsFlat", false);
                    buttons.AddComponentParameter(435, "CssClass", "e-danger");
                    buttons.AddComponentParameter(436, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(false)));
                    buttons.AddAttribute(437, "ChildContent", (RenderFragment)(text => text.AddContent(438, "Discard")));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(440);
                    buttons.AddComponentParameter(441, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navigationPopup = false));
                    buttons.AddAttribute(442, "ChildContent", (RenderFragment)(text => text.AddContent(443, "Cancel")));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the dialog listing the actions that prevent unpublishing.
        /// </summary>
        void BuildUnPublishDialog(RenderTreeBuilder builder)
        {
            // Lists every action that still uses this method, each with a link to it, after
            // UnPublish has refused to unpublish.
            builder.OpenComponent<SfDialog>(445);
            builder.AddComponentParameter(446, "CloseOnEscape", true);
            builder.AddComponentParameter(447, "IsModal", true);
            builder.AddComponentParameter(448, "ShowCloseIcon", true);
            builder.AddComponentParameter(449, "Width", "40%");
            builder.AddComponentParameter(450, "Visible", unPublishPopup);
            builder.AddComponentParameter(451, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => unPublishPopup = value));
            builder.AddAttribute(452, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(453);
                dialog.AddComponentParameter(454, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => unPublishPopup = false));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(456);
                dialog.AddAttribute(457, "Header", (RenderFragment)(header => header.AddContent(458, "UnPublish Errors")));
                dialog.AddAttribute(459, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(460, "div");
                    content.AddAttribute(461, "class");
                    content.AddMarkupContent(462, "<div style=\"font-size:large;\">Error</div>");
                    content.OpenElement(463, "div");
                    content.AddAttribute(464, "class", "mt-2 text-danger");
                    content.OpenElement(465, "ul");
                    // Each entry has the same layout as the list entries in the interactive
                    // dialog, and its icon opens the navigation dialog for that action.
                    foreach (var action in unPublishMethod)
                    {
                        content.OpenElement(466, "div");
                        content.AddAttribute(467, "class", "d-flex justify-content-between");
                        content.OpenElement(468, "div");
                        content.AddMarkupContent(469, "<span>Method is used in </span>");
                        content.OpenElement(470, "span");
                        content.OpenElement(471, "b");
                        content.AddContent(472, "(" + action.DisplayName + ") " + action.Name);
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                        content.OpenElement(474, "div");
                        content.AddAttribute(475, "class", "ms-2");
                        content.AddAttribute(476, "title", "Go to Action");
                        content.AddAttribute(477, "style", "cursor:pointer;");
                        content.OpenElement(478, "i");
                        content.AddAttribute(479, "class", "fas fa-sign-out-alt text-warning");
                        content.AddAttribute(480, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationValidation(action)));
                        content.CloseElement();
                        content.CloseElement();
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(482);
                dialog.AddAttribute(483, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(484);
                    buttons.AddComponentParameter(485, "IsPrimary", true);
                    buttons.AddComponentParameter(486, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => unPublishPopup = false));
                    buttons.AddAttribute(487, "ChildContent", (RenderFragment)(text => text.AddContent(488, "Ok")));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

#nullable disable
        /// <summary>
        /// Runs whenever parameters are set, rebuilding the action lists from the current solution
        /// configuration each time.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Copies the configuration's actions into a list; every later scan, including
            // MainActionName and UnPublish, works on this list.
            PelvevanActions = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
            MethodActionList = new List<MethodAction>();
            foreach (var PelvevanAction in PelvevanActions)
            {
                if (PelvevanAction is MethodAction methodAction)
                {
                    MethodActionList.Add(methodAction);
                }
            }
            // Group names are taken only from method actions, so groups used only by other kinds
            // of actions are not offered.
            ActionGroupsList = actionService.GetActionsGroupNames(MethodActionList.Cast<IAction>().ToList()).Select(g => g.StringValue);

            // Filled only while empty, so repeated parameter sets do not add the same callers
            // twice; if no callers were found, the scan runs again next time.
            if (MethodCallerActionsList.Count == 0)
            {
                foreach (var action in PelvevanActions)
                {
                    // A caller matches only when both its method name and its id match, for
                    // example MethodName "GetOrder" and a MethodId whose string form equals this
                    // action's ActionId.
                    var callerAction = action.GetChildrenOfType<MethodCallerAction>().Where(ac => ac.MethodName == MethodAction.Name && ac.MethodId.ToString() == MethodAction.ActionId).ToList();
                    if (callerAction != null)
                        MethodCallerActionsList.AddRange(callerAction);
                }
            }

            // Rebuilt on every parameter set; EnableReturnTypes reads this list.
            returnActions = new List<ReturnAction>();
            returnActions.AddRange(actionEditService.FindReturnActions(MethodAction));
        }

        /// <summary>
        /// Handles the interactivity of a method action.
        /// </summary>
        void Interactivate()
        {
            // Collects method actions that call this method but are not interactive themselves;
            // they have to become interactive first.
            noneInteractiveParentActions = new List<MethodAction>();
            foreach (var action in MethodActionList)
            {
                var callerActions = action.GetChildrenOfType<MethodCallerAction>();
                if (callerActions != null)
                {
                    foreach (var call in callerActions)
                    {
                        // This check matches callers by MethodId alone, without the name
                        // comparison used in OnParametersSet.
                        if (call.MethodId == MethodAction.ActionId)
                        {
                            if (!action.IsUserInteractive)
                            {
                                // Deduplicates by ActionId, so a parent that calls this method
                                // several times is listed once.
                                if (!noneInteractiveParentActions.Any(x => x.ActionId == action.ActionId))
                                {
                                    noneInteractiveParentActions.Add(action);
                                }
                            }
                        }
                    }
                }

            }

            // Example: if method A calls this method and A is not interactive, the dialog lists A
            // and the flag is left unchanged; with no such parent the flag is set at once.
            if (noneInteractiveParentActions.Count > 0)
            {
                interactivePopup = true;
                isInteractive = true;
            }
            else
            {
                MethodAction.IsUserInteractive = true;
                toastService.ShowSuccess("Method set to Interactive");
            }
        }

        /// <summary>
        /// Reverse of Interactivate: interactive mode can be turned off only when the validation
        /// handler reports no interactive actions inside this method.
        /// </summary>
        void UnInteractivate()
        {
            InteractiveActionLogs = new List<HasInterActiveActionsLog>();
            var errors = new List<string>();
            // The handler fills InteractiveActionLogs through the ref argument; the list is
            // replaced first so logs from an earlier attempt do not remain.
            actionValidationHandler.ValidateMethodHasInteractiveActions(Solution, MethodAction, ref InteractiveActionLogs, ref errors);
            if (InteractiveActionLogs.Count > 0)
            {
                interactivePopup = true;
                isInteractive = false;
            }
            else
            {
                MethodAction.IsUserInteractive = false;
                toastService.ShowSuccess("Method set to UnInteractive");
            }
        }

        /// <summary>
        /// Returns a new list of five type labels on each call.
        /// </summary>
        List<string> GetDataTypeList()
        {
            var dataList = new List<string>()
            {
                "String",
                "Int",
                "Bool",
                "BusinessEntity",
                "BusinessEntity List"
            };
            return dataList;
        }

        /// <summary>
        /// Stores the edited text as the input's name; EnableRequiredTypes and the suggestion
        /// filter compare by Name, so a rename changes which caller parameters and suggestions
        /// match this input.
        /// </summary>
        void RequiredParameterNameChanged(string editedName, ActionVariableMeta actionMeta)
        {
            if (string.IsNullOrEmpty(actionMeta.Name))
            {
                actionMeta.Name = editedName;
            }
            else
            {
                actionMeta.Name = editedName;
            }
        }

        PelvevanParameter GetDefaultValue(ActionVariableMeta input)
        {
            // The default value is created lazily the first time it is asked for and stored on the
            // input. Every render after that binds the same PelvevanParameter instance.
            return input.DefaultValue ??= new PelvevanParameter
            {
                ParameterType = PelvevanParameterType.ObjectValue
            };
        }

        /// <summary>
        /// Suggestions for the default-value editor, without entries that point at this method's
        /// own inputs.
        /// </summary>
        List<MonacoSuggestionModel> GetDefaultSuggestions()
        {
            // Inputs with an empty name are skipped; the set uses ordinal comparison, so the match
            // is case-sensitive.
            var inputNames = MethodAction.RequiredIncomingVariablesMeta
                .Where(input => !string.IsNullOrEmpty(input.Name))
                .Select(input => input.Name)
                .ToHashSet(StringComparer.Ordinal);

            // Example: an input named count removes "Parameter:count" and "Parameter:count.Length"
            // but keeps "Parameter:counter", because the prefix check needs the dot.
            return actionEditService
                .GetSuggestions(Solution, MethodAction)
                .Where(suggestion => !inputNames.Any(name =>
                    string.Equals(suggestion.Name, $"Parameter:{name}", StringComparison.Ordinal) ||
                    suggestion.Name.StartsWith($"Parameter:{name}.", StringComparison.Ordinal)))
                .ToList();
        }

        /// <summary>
        /// Switching an input to required discards its default value; switching it to optional
        /// keeps any existing default, and if there is none the next render creates one through
        /// GetDefaultValue.
        /// </summary>
        void SetInputRequirement(ActionVariableMeta input, bool isRequired)
        {
            input.IsRequired = isRequired;
            if (!isRequired) return;
            input.DefaultValue = null;
        }



        /// <summary>
        /// With at least one caller the user must confirm in the dialog and the input is recorded
        /// for it; with no callers the input is removed at once.
        /// </summary>
        void ConfirmRequiredDelete(ActionVariableMeta actionMeta)
        {
            if (MethodCallerActionsList.Count > 0)
            {
                deleteRequiredMeta = actionMeta;
                showRequiredDeletePopup = true;
            }
            else
            {
                MethodAction.RequiredIncomingVariablesMeta.Remove(actionMeta);
            }
        }

        /// <summary>
        /// Called from the dialog's Delete button; removes the input and hides the dialog.
        /// </summary>
        void DeleteRequiredParameter(ActionVariableMeta actionMeta)
        {
            MethodAction.RequiredIncomingVariablesMeta.Remove(actionMeta);
            showRequiredDeletePopup = false;
        }

        void ConfirmReturnDelete(ActionVariableMeta actionMeta)
        {
            MethodAction.ReturnVariablesMeta.Remove(actionMeta);
        }

        /// <summary>
        /// Returns the name of the first solution action whose children include this caller,
        /// compared with ==, or an empty string when none does.
        /// </summary>
        private string MainActionName(MethodCallerAction callerAction)
        {
            foreach (var action in PelvevanActions)
            {
                if (action.GetChildrenOfType<MethodCallerAction>().Any(a => a == callerAction))
                {
                    return action.Name;
                }
            }

            return "";
        }

        /// <summary>
        /// Returns false, which locks the input's type, when some caller gives a non-empty value
        /// for a required parameter with the same name and source action. Example: a caller that
        /// sets id to "5" locks the type of input id.
        /// </summary>
        private bool EnableRequiredTypes(ActionVariableMeta av)
        {
            foreach (var caller in MethodCallerActionsList)
            {
                foreach (var r in caller.RequiredParameters)
                {
                    if (r.Name == av.Name && r.SourceAction == av.SourceAction &&
                        !string.IsNullOrEmpty(r.Parameter.Value))
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Same check as EnableRequiredTypes, run over the return parameters of this method's
        /// return actions instead of the callers.
        /// </summary>
        private bool EnableReturnTypes(ActionVariableMeta av)
        {
            foreach (var rActions in returnActions)
            {
                foreach (var r in rActions.ReturnParameters)
                {
                    if (r.Name == av.Name && r.SourceAction == av.SourceAction && !string.IsNullOrEmpty(r.Parameter.Value))
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Publishes only when Validate finds no blocking errors; otherwise the action stays
        /// unpublished and the validation popup opens.
        /// </summary>
        async Task Publish()
        {
            // Sets the loading flag and asks for a render so the loading state can be shown in
            // place of the red icon.
            isLoading = true;
            StateHasChanged();


            if (Validate())
            {
                MethodAction.Published = true;
                toastService.ShowSuccess("Action published");
            }
            else
            {
                // Published is set to false explicitly, so a failed publish always leaves the
                // action unpublished.
                MethodAction.Published = false;
                showValidationPopup = true;
            }

            // No render is requested here; the render after the click handler shows the final
            // state.
            isLoading = false;
        }


        /// <summary>
        /// Validates the action of the method by checking if it has any errors or warnings.
        /// </summary>
        /// <returns>True if the method action is valid, False otherwise.</returns>
        bool Validate()
        {
            // ValidateAll returns one result per validated item; the first result with a blocking
            // error ends the check.
            foreach (var result in MethodAction.ValidateAll())
            {
                // Only Validation and Error entries block publishing; entries of any other
                // ErrorType do not.
                if (result.Errors.Any(x => x.ErrorType == ErrorType.Validation || x.ErrorType == ErrorType.Error))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the method action can be unpublished and displays errors if it's being used.
        /// </summary>
        void UnPublish()
        {
            // Both lists are replaced on each attempt so the dialog shows only the current users
            // of this method.
            unPublishError = new List<string>();
            unPublishMethod = new List<IAction>();

            // The service looks through all solution actions for those that use this method; each
            // one found blocks unpublishing.
            foreach (var action in actionEditService.MethodActionUsedInActions(MethodAction, PelvevanActions))
            {
                unPublishMethod.Add(action);
                unPublishError.Add($"MethodAction is used in {action.Name} ({action.DisplayName})");
            }

            // The action stays published while anything still uses it; only with no users is
            // Published cleared.
            if (unPublishMethod.Count > 0)
            {
                unPublishPopup = true;
            }
            else
            {
                MethodAction.Published = false;
            }
        }

        /// <summary>
        /// Handles the event when the user decides to save or discard changes and navigate to a different action.
        /// </summary>
        /// <param name="isSave">A boolean value indicating whether the user wants to save changes before navigating.</param>
        void GoToAction(bool isSave)
        {
            // The save has to happen before CloseEditPopup, while the edit for this action is
            // still open.
            if (isSave)
            {
                NodeGraphEditorState.SaveAction(MethodAction.ActionId);
            }

            // Closing the edit popup and clearing every dialog flag leaves no dialog open if this
            // component renders again.
            NodeGraphEditorState.CloseEditPopup(MethodAction.ActionId);
            showValidationPopup = false;
            interactivePopup = false;
            unPublishPopup = false;
            navigationPopup = false;
            // forceLoad true makes the browser load the target URL as a new page rather than
            // routing inside the running app.
            navManager.NavigateTo(navigationUrl, true);
            StateHasChanged();
        }

        /// <summary>
        /// Builds the navigation URL for the logged action and shows the navigation popup.
        /// </summary>
        /// <param name="actionLog">The HasActionLog object containing the relevant information.</param>
        void NavigationValidation(HasInterActiveActionsLog actionLog)
        {
            // A method action opens its own graph, so both id segments are its ActionId; any other
            // item opens its parent's graph with the item's id after it.
            if (actionLog.Action is MethodAction)
            {
                // Example: solution S and method M give /grapheditor/S/M/M?returnurl= followed by
                // the current page URI.
                navigationUrl = $"/grapheditor/{Solution.Configuration.ID}/{actionLog.Action.ActionId}/{actionLog.Action.ActionId}?returnurl={navManager.Uri}";
            }
            else
            {
                navigationUrl = $"/grapheditor/{Solution.Configuration.ID}/{actionLog.ParentAction.ActionId}/{actionLog.Action.ActionId}?returnurl={navManager.Uri}";
            }

            navigateAction = actionLog.Action;
            navigationPopup = true;
        }

        /// <summary>
        /// Navigates to the desired action by updating the URL and showing a validation popup.
        /// </summary>
        /// <param name="action">The action to navigate to.</param>
        void NavigationValidation(IAction action)
        {
            // Used for parent methods and for actions that block unpublishing; the action fills
            // both id segments, just like the method branch of the log overload.
            navigationUrl = $"/grapheditor/{Solution.Configuration.ID}/{action.ActionId}/{action.ActionId}?returnurl={navManager.Uri}";
            navigateAction = action;
            navigationPopup = true;
        }


    }
}
