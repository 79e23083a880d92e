/*
 * Builds the node-graph editor's toolbar and action palette by hand through a RenderTreeBuilder,
 * and runs the save, save-as, cancel, YAML preview and debug-start flows for the graph's main
 * action. Rendering reads only component fields. Click handlers change those fields (popup flags,
 * names, error text, search text), and the event callbacks created against this component then
 * re-render it. OnParametersSetAsync copies the cascaded edit state's main action into MainAction,
 * fills in missing debug configuration and subscribes to the state's save event, which Dispose
 * detaches again. Every save path first reads node positions from the browser; for a published
 * starting action it then validates and submits the flow before the solution-level save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Brism;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using Pelvevan.Services.ActionFlow;
using Pelvevan.Services.EditorServices;
using Pelvevan.Core;
using Syncfusion.Blazor.Popups;
using Pelvevan.BusinessEntities;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

// ReSharper disable InconsistentNaming

namespace Pelvevan.Blazor.Editor.Components.Actions.NodeGraph
{
    /// <summary>
    /// Sidebar component for the graph editor. BuildRenderTree reads NodeGraphEditState and
    /// ActionDebugHandler directly, so an ancestor must cascade both under the names given below.
    /// </summary>
    public class NewActionItems : PelvevanSolutionComponentBase, IDisposable
    {
        [Inject]
        private IActionFlowDataCollectionService actionFlowDataCollectionService { get; set; }
        [Inject] private IActionFlowCompiler actionFlowCompiler { get; set; }

        /// <summary>
        /// Used here only to load the controller list for the current solution in
        /// OnParametersSetAsync.
        /// </summary>
        [Inject] IPelvevanControllerEditService controlerEs { get; set; }
        [Inject] IPelvevanBusinessEntityEditService sbeES { get; set; }
        [Inject] IControllerService controllerService { get; set; }
        [Inject] SfDialogService dialogService { get; set; }

        [Inject]
        private IToastService toastService { get; set; }
        [Inject]
        IJSRuntime jsRuntime { get; set; }

        [Inject]
        NavigationManager navManager { get; set; }

        [Inject] private ISolutionService solutionService { get; set; }

        [Inject]
        IActionService actionService { get; set; }

        /// <summary>
        /// Bound by the cascade name "NodeGraphEditorState", not by the property name, so the
        /// ancestor's CascadingValue must use exactly that name.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditState { get; set; }

        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler ActionDebugHandler { get; set; }

        /// <summary>
        /// When set, Save and Return and Cancel navigate here with a forced reload. When empty they
        /// fall back to the solution's actions page.
        /// </summary>
        [CascadingParameter(Name = "ReturnUrl")]
        public string ReturnUrl { get; set; }

        /// <summary>
        /// The edit state instance that currently has HandleActionSave attached to its OnActionSave
        /// event. It is kept apart from the parameter so that a newly cascaded state can be told
        /// apart from the old one, and the old one detached.
        /// </summary>
        private NodeGraphEditState subscribedNodeGraphEditState;
        /// <summary>
        /// Refreshed on every parameter set. The debug dialog checks it to decide whether the user
        /// action's target controller exists and a record selector can be shown.
        /// </summary>
        private List<BusinessControllerEditModel> controllers;
        /// <summary>
        /// Text of the Save As dialog's name box. SaveAs clears it after a successful save-as.
        /// </summary>
        private string saveAsActionName;
        /// <summary>
        /// Re-read from NodeGraphEditState at the start of save, save-as and YAML preview, so those
        /// paths use whatever main action the edit state holds at click time.
        /// </summary>
        private IAction MainAction;

        /// <summary>
        /// Message shown at the top of both name dialogs. IsActionNameValid and IsCurrentActionName
        /// set it, and a valid name clears it.
        /// </summary>
        private string error = "";
        /// <summary>
        /// CSS class appended to the inner container. CollapseActionsBar keeps it in step with
        /// isCollapsed ("collapsed" or empty).
        /// </summary>
        private string collapse = "";

        /// <summary>
        /// Remembers whether the save that opened the name dialog was Save and Return, so the
        /// dialog's own Save button repeats that choice.
        /// </summary>
        private bool saveAndReturnConfirmation = false;

        private bool isCollapsed = false;
        private bool saveAsPopup = false;
        /// <summary>
        /// Opened by SaveAction when the current name is empty or duplicated, so the user can
        /// correct MainAction.Name and retry.
        /// </summary>
        private bool savePopup = false;

        private bool entityCollapsed = true;
        private bool operationCollapsed = true;
        private bool dataCollapsed = true;
        private bool webCollapsed = true;
        private bool fileCollapsed = true;
        private bool uInterfaceCollapsed = true;
        private bool uInteractionCollapsed = true;
        private bool debugModeStarted = false;
        private bool showDebugPopup = false;
        /// <summary>
        /// Set by SavePublishValidation when blocking errors are found. Cleared by a forced save or
        /// by the popup's close callback.
        /// </summary>
        private bool saveValidationPopup = false;
        private bool showYamlPopup = false;
        private string debugError = "";

        /// <summary>
        /// Exactly one of these two is shown by the YAML dialog. ShowYamlSpecification clears both
        /// and then fills one.
        /// </summary>
        private string yamlSpecification = "";
        private string yamlSpecificationError = "";
        private Microsoft.AspNetCore.Components.Forms.InputFile inputFile;

        /// <summary>
        /// Results of the last publish validation, handed to the validation popup. They stay null
        /// until a published starting action is first validated.
        /// </summary>
        private List<PelvevanActionResult> saveValidationResults;

        /// <summary>
        /// Draws the toolbar only while no action is running, in one of three states: collapsed,
        /// debug mode, or normal editing. The dialogs at the end are drawn in every case. Each
        /// branch uses its own range of sequence numbers so the renderer's diff can match elements
        /// across re-renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!ActionDebugHandler.ActionRunning)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "new-action-items-container");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "new-actions-inner-container " + collapse);

                builder.OpenElement(4, "div");
                // The inline collapse button is hidden with d-none while collapsed, because the
                // collapsed toolbar then draws its own button.
                builder.AddAttribute(5, "class", "collapse-btn " + (isCollapsed ? "d-none" : ""));
                AddCollapseButton(builder, 6);
                builder.CloseElement();

                if (isCollapsed)
                {
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "toolbar-collapsed");
                    AddCollapseButton(builder, 9);
                    builder.CloseElement();
                }
                else if (ActionDebugHandler.DebugMode)
                {
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "toolbar-container");
                    if (!ActionDebugHandler.ActionRunning)
                    {
                        // In debug mode Save still goes through publish validation (forceSave
                        // false). It is disabled while the graph has zero nodes.
                        AddButton(builder, 12, "btn btn-primary", "Save", OnClick(() => PreSaveActions(false, false)), NodeGraphEditState.Nodes.Count == 0);
                        // Start goes through RunDebug, which may first open the parameter dialog
                        // instead of running.
                        AddButton(builder, 13, "btn btn-success", "Start", OnClick(RunDebug));
                        AddButton(builder, 14, "btn btn-warning", "Cancel", OnClick(ActionDebugHandler.CancelDebug));
                        AddButton(builder, 15, "btn btn-info", "Show YAML", OnClick(ShowYamlSpecification), NodeGraphEditState.Nodes.Count == 0);
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "toolbar-container");
                    // Plain Save and Save and Return differ only in the isReturn flag. Both run
                    // validation before saving.
                    AddButton(builder, 18, "btn btn-primary", "Save", OnClick(() => PreSaveActions(false, false)), NodeGraphEditState.Nodes.Count == 0);
                    AddButton(builder, 19, "btn btn-primary ", "Save and Return", OnClick(() => PreSaveActions(true, false)), NodeGraphEditState.Nodes.Count == 0);
                    // Only opens the Save As dialog. The save itself happens in SaveAs when the
                    // dialog's Save button is pressed.
                    AddButton(builder, 20, "btn btn-primary ", "Save As", OnClick(() => saveAsPopup = true), NodeGraphEditState.Nodes.Count == 0);
                    AddButton(builder, 21, "btn btn-warning ", "Cancel", OnClick(Cancel));
                    AddButton(builder, 22, "btn btn-info ", "reset layout", OnClick(ResetLayoutConfirmation));
                    AddButton(builder, 23, "btn btn-success ", "Debug", OnClick(ActionDebugHandler.StartDebug));
                    AddButton(builder, 24, "btn btn-info", "Show YAML", OnClick(ShowYamlSpecification), NodeGraphEditState.Nodes.Count == 0);

                    // The preview button exists only for user actions. Without a target controller
                    // it is plain markup with a tooltip and no click handler, so it does nothing.
                    if (NodeGraphEditState.MainAction is UserAction userAction)
                    {
                        if (string.IsNullOrEmpty(userAction.TargetController))
                        {
                            builder.AddMarkupContent(25, "<button class=\"btn btn-secondary mx-1\" title=\"Source does not selected\">Show Preview</button>");
                        }
                        else
                        {
                            AddButton(builder, 26, "btn btn-primary", "Show Preview", OnClick(() => ShowUserActionPreview(userAction.TargetController)));
                        }
                    }

                    // The name-confirmation dialog sits inside the normal toolbar, so it exists
                    // only in normal editing mode. The other dialogs are added after the toolbar
                    // for every state.
                    AddSaveNameDialog(builder, 27);
                    builder.CloseElement();

                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "action-container");
                    // An empty graph offers only the four starting action types. Once any node
                    // exists, the palette switches to the searchable list of step actions.
                    if (NodeGraphEditState.Nodes.Count == 0)
                    {
                        AddNewActionButton(builder, 30, typeof(NewActionButton<UserAction>), "UserAction", "User Action");
                        AddNewActionButton(builder, 31, typeof(NewActionButton<EventAction>), "EventAction", "Event Action");
                        AddNewActionButton(builder, 32, typeof(NewActionButton<BackgroundAction>), "BackgroundAction", "Background Action");
                        AddNewActionButton(builder, 33, typeof(NewActionButton<MethodAction>), "MethodAction", "Method Action");
                    }
                    else
                    {
                        builder.OpenElement(34, "div");
                        builder.AddAttribute(35, "class", " search-bar");
                        builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(36);
                        builder.AddComponentParameter(37, "Placeholder", "Search action");
                        // Bound to the text box's Input event, so the search text updates on every
                        // keystroke rather than when the box loses focus.
                        builder.AddComponentParameter(38, "Input", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.InputEventArgs>(this, x => SearchFieldChanged(x.Value)));
                        builder.AddComponentParameter(39, "CssClass", "action-list-searchBox");
                        builder.CloseComponent();
                        builder.CloseElement();

                        // The search text is cascaded under the name "SearchItem" to the groups
                        // and buttons below. AddActionGroups is static and builds the same list
                        // every time, so any filtering has to happen in those child components.
                        builder.OpenComponent<CascadingValue<string>>(40);
                        builder.AddComponentParameter(41, "Name", "SearchItem");
                        builder.AddComponentParameter(42, "Value", searchField);
                        builder.AddComponentParameter(43, "ChildContent", (RenderFragment)AddActionGroups);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            // Added outside the ActionRunning check so these dialogs stay in the tree while a
            // debug run is in progress.
            AddSaveAsDialog(builder, 50);
            AddDebugParametersDialog(builder, 51);

            builder.OpenComponent<ActionValidationResultPopupComponent>(52);
            builder.AddComponentParameter(53, "Action", MainAction);
            builder.AddComponentParameter(54, "ActionResults", saveValidationResults);
            builder.AddComponentParameter(55, "HeaderText", "Save Validation");
            builder.AddComponentParameter(56, "IsSave", true);
            // Saving from the validation popup calls PreSaveActions with forceSave true, which
            // skips validation and saves despite the reported errors.
            builder.AddComponentParameter(57, "OnSave", EventCallback.Factory.Create(this, () => PreSaveActions(false, true)));
            builder.AddComponentParameter(58, "OnDialogClose", EventCallback.Factory.Create(this, () => saveValidationPopup = false));
            builder.AddComponentParameter(59, "ShowDialog", saveValidationPopup);
            builder.CloseComponent();

            AddYamlDialog(builder, 60);
        }

        /// <summary>
        /// The receiver `this` makes the framework re-render this component after the handler
        /// finishes, which is how flag changes made in handlers become visible.
        /// </summary>
        private EventCallback<MouseEventArgs> OnClick(Action handler)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, handler);
        }

        /// <summary>
        /// Overload for asynchronous handlers, so the framework awaits the returned task before
        /// re-rendering.
        /// </summary>
        private EventCallback<MouseEventArgs> OnClick(Func<Task> handler)
        {
            return EventCallback.Factory.Create<MouseEventArgs>(this, handler);
        }

        /// <summary>
        /// Wrapped in a region so the inner sequence numbers 0 to 4 are local. The caller only
        /// supplies one outer sequence per button and can call this many times. A false `disabled`
        /// value makes Blazor leave the attribute out, so the button stays enabled.
        /// </summary>
        private static void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, EventCallback<MouseEventArgs> onClick, bool disabled = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "disabled", disabled);
            builder.AddAttribute(3, "onclick", onClick);
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Both collapse buttons (inline and collapsed toolbar) share this builder and the same
        /// toggle handler. They differ only in the outer sequence number.
        /// </summary>
        private void AddCollapseButton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn btn-sm");
            builder.AddAttribute(2, "onclick", OnClick(CollapseActionsBar));
            builder.AddMarkupContent(3, "<i class=\"fas fa-bars\"></i>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens the component from a runtime Type, so one helper serves every
        /// NewActionButton&lt;T&gt; closed over a different action type.
        /// </summary>
        private static void AddNewActionButton(RenderTreeBuilder builder, int sequence, Type buttonType, string cssClass, string content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent(0, buttonType);
            builder.AddComponentParameter(1, "CssClass", cssClass);
            builder.AddComponentParameter(2, "Content", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddActionGroup(RenderTreeBuilder builder, int sequence, string title, RenderFragment childContent)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NewActionItemGroup>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "ChildContent", childContent);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static because the palette depends on no component state. Each group's lambda builds its
        /// own fragment, so sequence numbers inside every group restart at 0.
        /// </summary>
        private static void AddActionGroups(RenderTreeBuilder builder)
        {
            AddActionGroup(builder, 0, "Pelvevan Entity", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<CreateEntityAction>), "CreateEntityAction", "Create");
                AddNewActionButton(group, 1, typeof(NewActionButton<CreateEntityFormAction>), "CreateEntityFormAction", "Create Form");
                AddNewActionButton(group, 2, typeof(NewActionButton<GetEntityAction>), "EntityAction", "Get");
                AddNewActionButton(group, 3, typeof(NewActionButton<GetEntityListAction>), "GetEntityListAction", "Get List");
                AddNewActionButton(group, 4, typeof(NewActionButton<UpdateEntityAction>), "UpdateAction", "Update");
                AddNewActionButton(group, 5, typeof(NewActionButton<UpdateEntityListAction>), "UpdateEntityListAction", "Update List");
                AddNewActionButton(group, 6, typeof(NewActionButton<UpdateEntityFormAction>), "UpdateEntityFormAction", "Update Form");
                AddNewActionButton(group, 7, typeof(NewActionButton<DeleteEntityAction>), "DeleteEntityAction", "Delete");
                AddNewActionButton(group, 8, typeof(NewActionButton<DeleteEntityListAction>), "DeleteEntityListAction", "Delete List");
            });

            AddActionGroup(builder, 1, "Data", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<GetLookupAction>), "GetLookupAction", "Get Lookup");
                AddNewActionButton(group, 1, typeof(NewActionButton<DataParserAction>), "DataParser", "Parser");
            });

            AddActionGroup(builder, 2, "Operations", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<SetVariableAction>), "SetVariable", "Set Variable");
                AddNewActionButton(group, 1, typeof(NewActionButton<MethodCallerAction>), "Method", "Method");
                AddNewActionButton(group, 2, typeof(NewActionButton<ReturnAction>), "Return", "Return");
                AddNewActionButton(group, 3, typeof(NewActionButton<IfAction>), "IfAction", "If");
                AddNewActionButton(group, 4, typeof(NewActionButton<LoopAction>), "LoopAction", "Loop");
                AddNewActionButton(group, 5, typeof(NewActionButton<WhileLoopAction>), "WhileLoopAction", "While");
                AddNewActionButton(group, 6, typeof(NewActionButton<BreakLoop>), "Break", "Break");
                AddNewActionButton(group, 7, typeof(NewActionButton<ContinueLoop>), "Continue", "Continue");
                AddNewActionButton(group, 8, typeof(NewActionButton<DelayAction>), "DelayAction", "Delay");
            });

            AddActionGroup(builder, 3, "Web", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<WebServiceAction>), "WebServiceAction", "WebService");
                AddNewActionButton(group, 1, typeof(NewActionButton<SendMailAction>), "SendMail", "Send Mail");
                AddNewActionButton(group, 2, typeof(NewActionButton<DownloadAction>), "Download", "Download");
            });

            AddActionGroup(builder, 4, "File", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<ConvertorAction>), "Convertor", "Convertor");
                AddNewActionButton(group, 1, typeof(NewActionButton<ExportAction>), "Export", "Export");
                AddNewActionButton(group, 2, typeof(NewActionButton<SaveFileAction>), "Save", "Save");
                AddNewActionButton(group, 3, typeof(NewActionButton<LoadFileAction>), "Load", "Load");
            });

            AddActionGroup(builder, 5, "User Interface", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<ToastAction>), "ToastAction", "Toast");
                AddNewActionButton(group, 1, typeof(NewActionButton<NavigationAction>), "NavigationAction", "Navigation");
                AddNewActionButton(group, 2, typeof(NewActionButton<LoadingAction>), "Loading", "Loading");
                AddNewActionButton(group, 3, typeof(NewActionButton<ReloadAction>), "ReloadAction", "Reload");
                AddNewActionButton(group, 4, typeof(NewActionButton<RefreshAction>), "RefreshAction", "Refresh");
            });

            AddActionGroup(builder, 6, "User Interaction", group =>
            {
                AddNewActionButton(group, 0, typeof(NewActionButton<AlertAction>), "AlertAction", "Alert");
                AddNewActionButton(group, 1, typeof(NewActionButton<ConfirmAction>), "ConfirmAction", "Confirm");
                AddNewActionButton(group, 2, typeof(NewActionButton<InputAction>), "InputAction", "Input");
            });
        }

        /// <summary>
        /// Shared body of both name dialogs. The value, valueChanged and valueExpression triple
        /// lets the text box two-way bind to whichever field the caller chooses. The error line is
        /// shown above the box whichever dialog is open.
        /// </summary>
        private void AddNameForm(RenderTreeBuilder builder, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression, bool showLabel, Func<Task> onSave)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column");
            builder.AddAttribute(2, "style", "min-width:300px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "save-error-container mb-3");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mb-3 text-danger");
            builder.OpenElement(7, "span");
            builder.AddContent(8, error);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            if (showLabel)
            {
                builder.AddMarkupContent(10, "<label>Name</label>");
            }
            builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(11);
            builder.AddComponentParameter(12, "Value", value);
            // Writes every change straight back to the caller's field, so a later Save click reads
            // the latest typed name.
            builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(14, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex justify-content-end");
            AddButton(builder, 17, "btn btn-success", "Save", OnClick(onSave));
            builder.CloseElement();

            builder.CloseElement();
        }

        private void AddSaveNameDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CloseOnEscape", true);
            builder.AddComponentParameter(2, "ShowCloseIcon", true);
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "Visible", savePopup);
            builder.AddComponentParameter(5, "Width", "auto");
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddComponentParameter(1, "Header", (RenderFragment)(header => header.AddMarkupContent(0, "<span>Action Name Confirmation</span>")));
                // This dialog binds directly to MainAction.Name, so typing renames the in-memory
                // action before it is saved. Its Save button re-runs SaveAction with the
                // remembered return choice.
                dialog.AddComponentParameter(2, "Content", (RenderFragment)(content =>
                    AddNameForm(content, MainAction.Name, value => MainAction.Name = value, () => MainAction.Name, false,
                        () => SaveAction(saveAndReturnConfirmation))));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogEvents>(3);
                // Resets the flag when the dialog closes by Escape or the close icon, keeping
                // savePopup in step with what is shown.
                dialog.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => savePopup = false));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddSaveAsDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CloseOnEscape", true);
            builder.AddComponentParameter(2, "ShowCloseIcon", true);
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "Visible", saveAsPopup);
            builder.AddComponentParameter(5, "Width", "auto");
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddComponentParameter(1, "Header", (RenderFragment)(header => header.AddMarkupContent(0, "<span>New Action Name</span>")));
                dialog.AddComponentParameter(2, "Content", (RenderFragment)(content =>
                    AddNameForm(content, saveAsActionName, value => saveAsActionName = value, () => saveAsActionName, true,
                        () => SaveAs())));
                dialog.CloseComponent();
                dialog.OpenComponent<DialogEvents>(3);
                dialog.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => saveAsPopup = false));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The data source is the enum's member names as strings, while Value and ValueChanged use
        /// the enum type. The chosen mode is written straight into the configuration object passed
        /// in, not into a component field.
        /// </summary>
        private void AddDebugSourceModeDropDown(RenderTreeBuilder builder, int sequence, ActionDebugConfiguration debugConfiguration)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<DebugSourceModes, string>>(0);
            builder.AddComponentParameter(1, "DataSource", Enum.GetNames(typeof(DebugSourceModes)).ToList());
            builder.AddComponentParameter(2, "Value", debugConfiguration.DebugSourceMode);
            builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DebugSourceModes>(this, value => debugConfiguration.DebugSourceMode = value));
            builder.AddComponentParameter(4, "ValueExpression", (Expression<Func<DebugSourceModes>>)(() => debugConfiguration.DebugSourceMode));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Dialog body for debug parameters: a source-mode selector plus a controller record picker
        /// for user actions, or a source-mode selector plus a required-parameter editor for method
        /// actions. Any debugError from the last Continue attempt is shown at the top.
        /// </summary>
        private void AddDebugParameters(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column");
            builder.AddAttribute(2, "style", "min-width:300px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "parameter-container mb-3");

            if (!string.IsNullOrEmpty(debugError))
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "d-flex p-3 text-danger");
                builder.AddContent(7, "*" + debugError);
                builder.CloseElement();
            }

            if (MainAction is UserAction userAction)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex align-items-center p-3");
                builder.AddMarkupContent(10, "<div class=\"w-25 d-flex align-items-center\">Debug Mode</div>");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "w-75 d-flex align-items-center");
                AddDebugSourceModeDropDown(builder, 13, userAction.DebugConfiguration);
                builder.CloseElement();
                builder.CloseElement();

                // The record picker appears only when the target controller is in the loaded list.
                // First() relies on OnParametersSetAsync having added a parameter whenever
                // TargetController is set.
                if (controllers.Any(x => x.Name == userAction.TargetController))
                {
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "d-flex align-items-center p-3");
                    builder.AddMarkupContent(16, "<div class=\"w-25 d-flex align-items-center\">Controller</div>");
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "w-75 d-flex align-items-center");
                    builder.OpenComponent<ActionDebugControllerSelectorComponent>(19);
                    builder.AddComponentParameter(20, "ControllerName", userAction.TargetController);
                    builder.AddComponentParameter(21, "MainSbeParameter", userAction.DebugConfiguration.Parameters.First());
                    // Choosing a record stores its key through SelectSbe, which is what later
                    // satisfies the check in ConfirmDebugParameter.
                    builder.AddComponentParameter(22, "OnSbeSelection", EventCallback.Factory.Create<PelvevanBusinessEntity>(this, sbe => SelectSbe(sbe, userAction)));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            if (MainAction is MethodAction methodAction)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "d-flex p-3");
                builder.AddMarkupContent(25, "<div class=\"w-25 d-flex align-items-center\">Debug Mode</div>");
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "w-75");
                AddDebugSourceModeDropDown(builder, 28, methodAction.DebugConfiguration);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(29, "<div class=\"d-flex p-3\"><div class=\"w-25 d-flex align-items-center\"><b>Parameters </b></div></div>");
                // The editor receives the StartingValues dictionary that OnParametersSetAsync
                // seeds with one null entry per required variable ID.
                builder.OpenComponent<ActionDebugRequiredParametersComponent>(30);
                builder.AddComponentParameter(31, "Action", (IAction)methodAction);
                builder.AddComponentParameter(32, "RequiredParameters", methodAction.RequiredIncomingVariablesMeta);
                builder.AddComponentParameter(33, "StartingValues", methodAction.DebugConfiguration.StartingValues);
                builder.CloseComponent();
            }

            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "d-flex justify-content-end");
            // Continue validates first. On failure it sets debugError and leaves the dialog open.
            AddButton(builder, 36, "btn btn-success", "Continue", OnClick(() => ConfirmDebugParameter()));
            builder.CloseElement();

            builder.CloseElement();
        }

        private void AddDebugParametersDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CloseOnEscape", true);
            builder.AddComponentParameter(2, "ShowCloseIcon", true);
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "Width", "1000px");
            builder.AddComponentParameter(5, "Visible", showDebugPopup);
            // Two-way visibility binding, so closing the dialog from its own controls resets
            // showDebugPopup.
            builder.AddComponentParameter(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showDebugPopup = value));
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddComponentParameter(1, "Header", (RenderFragment)(header => header.AddMarkupContent(0, "<span>Parameter Fields</span>")));
                dialog.AddComponentParameter(2, "Content", (RenderFragment)AddDebugParameters);
                dialog.CloseComponent();
                dialog.OpenComponent<DialogEvents>(3);
                dialog.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => saveAsPopup = false));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddYamlDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CloseOnEscape", true);
            builder.AddComponentParameter(2, "ShowCloseIcon", true);
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "AllowDragging", true);
            builder.AddComponentParameter(5, "Width", "80%");
            builder.AddComponentParameter(6, "Height", "80%");
            builder.AddComponentParameter(7, "Visible", showYamlPopup);
            builder.AddComponentParameter(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showYamlPopup = value));
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(0);
                dialog.AddComponentParameter(1, "Header", (RenderFragment)(header => header.AddMarkupContent(0, "<span>YAML Specification</span>")));
                dialog.AddComponentParameter(2, "Content", (RenderFragment)(content =>
                {
                    // A generation error replaces the code block entirely, so the two are never
                    // shown together.
                    if (!string.IsNullOrWhiteSpace(yamlSpecificationError))
                    {
                        content.OpenElement(0, "div");
                        content.AddAttribute(1, "class", "alert alert-danger mb-0");
                        content.AddAttribute(2, "role", "alert");
                        content.AddContent(3, yamlSpecificationError);
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(4, "div");
                        // Limits the code block's height below the dialog's 80% height so long
                        // YAML scrolls inside the dialog.
                        content.AddAttribute(5, "style", "max-height: calc(80vh - 110px); overflow: auto;");
                        content.OpenComponent<CodeBlock>(6);
                        content.AddComponentParameter(7, "Language", CodeLanguage.Yaml);
                        content.AddComponentParameter(8, "Code", yamlSpecification);
                        content.AddComponentParameter(9, "EnableLineNumbers", true);
                        content.CloseComponent();
                        content.CloseElement();
                    }
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs on every parameter set. The save subscription is updated first. Then missing debug
        /// configuration pieces are created with ??= and entries are added only when absent, so
        /// repeated calls add nothing new. Example: a method action with required variables a and b
        /// and no configuration gets StartingValues {a: null, b: null} and two parameters whose
        /// Value is a and b.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            UpdateActionSaveSubscription();
            if (NodeGraphEditState != null)
            {
                MainAction = NodeGraphEditState.MainAction as IAction;
                //Debug
                if (MainAction is UserAction userAction)
                {
                    userAction.DebugConfiguration ??= new ActionDebugConfiguration();
                    userAction.DebugConfiguration.StartingValues ??= new Dictionary<string, object>();
                    userAction.DebugConfiguration.Parameters ??= new List<PelvevanParameter>();

                    // The starting-values key is the controller name. Its value stays null until a
                    // record is chosen in the debug dialog.
                    if (userAction.TargetController != null)
                    {
                        if (!userAction.DebugConfiguration.StartingValues.Any(x => x.Key == userAction.TargetController))
                        {
                            userAction.DebugConfiguration.StartingValues.Add(userAction.TargetController, null);
                        }

                        // A parameter is added only when the list is empty, so an existing first
                        // entry is kept as it is. The debug dialog passes that first entry to the
                        // record picker.
                        if (userAction.DebugConfiguration.Parameters.Count == 0)
                        {
                            userAction.DebugConfiguration.Parameters.Add(new PelvevanParameter
                            {
                                Value = userAction.TargetController,
                            });
                        }
                    }
                }

                if (MainAction is MethodAction methodAction)
                {
                    methodAction.DebugConfiguration ??= new ActionDebugConfiguration();
                    methodAction.DebugConfiguration.StartingValues ??= new Dictionary<string, object>();
                    methodAction.DebugConfiguration.Parameters ??= new List<PelvevanParameter>();

                    foreach (var parameter in methodAction.RequiredIncomingVariablesMeta)
                    {

                        // Checking first keeps the dictionary Add from throwing on a key that is
                        // already present.
                        if (!methodAction.DebugConfiguration.StartingValues.Any(x => x.Key == parameter.ID))
                        {
                            methodAction.DebugConfiguration.StartingValues.Add(parameter.ID, null);
                        }

                        if (!methodAction.DebugConfiguration.Parameters.Any(x => x.Value == parameter.ID))
                        {
                            methodAction.DebugConfiguration.Parameters.Add(new PelvevanParameter
                            {
                                Value = parameter.ID,
                            });
                        }
                    }
                }
            }

            // Reloaded for the current Solution on every parameter set, so it follows solution
            // changes.
            controllers = controlerEs.GetControllersList(Solution);
        }

        /// <summary>
        /// Compares by reference. If the same instance is still cascaded it does nothing. Otherwise
        /// it detaches from the old state and attaches to the new one. A null new state leaves
        /// nothing subscribed.
        /// </summary>
        private void UpdateActionSaveSubscription()
        {
            if (ReferenceEquals(subscribedNodeGraphEditState, NodeGraphEditState))
            {
                return;
            }

            if (subscribedNodeGraphEditState != null)
            {
                subscribedNodeGraphEditState.OnActionSave -= HandleActionSave;
            }

            subscribedNodeGraphEditState = NodeGraphEditState;

            if (subscribedNodeGraphEditState != null)
            {
                subscribedNodeGraphEditState.OnActionSave += HandleActionSave;
            }
        }

        /// <summary>
        /// The event delegate returns void, so the save is started and not awaited by whoever
        /// raises OnActionSave. It forces the save and skips publish validation.
        /// </summary>
        private async void HandleActionSave(string _)
        {
            await PreSaveActions(false, true);
        }

        /// <summary>
        /// Detaches from the edit state's event so that later OnActionSave raises no longer reach
        /// this component.
        /// </summary>
        public void Dispose()
        {
            if (subscribedNodeGraphEditState != null)
            {
                subscribedNodeGraphEditState.OnActionSave -= HandleActionSave;
                subscribedNodeGraphEditState = null;
            }
        }

        /// <summary>
        /// Makes one browser call per node, in order, to the JavaScript function
        /// getElementPosition, and writes each result into the node before saving.
        /// </summary>
        private async Task SavePositions()
        {
            foreach (var item in (NodeGraphEditState.Nodes))
            {
                item.Position = await jsRuntime.InvokeAsync<GraphPosition>("getElementPosition", item.Id);
            }
        }
        /// <summary>
        /// Positions are read first, and the main action is then re-read from the edit state. A
        /// forced save closes the validation popup, submits the flow for published starting actions
        /// without validating, and saves. Otherwise validation may return false, in which case the
        /// popup is shown and nothing is saved.
        /// </summary>
        private async Task PreSaveActions(bool isReturn, bool forceSave = false)
        {
            await SavePositions();
            MainAction = NodeGraphEditState.MainAction as IAction;
            if (forceSave)
            {
                saveValidationPopup = false;

                if (MainAction is IStartingAction startingAction && startingAction.Published)
                {
                    SubmitActionFlow();
                }

                await SaveAction(isReturn);
            }
            else
            {
                if (await SavePublishValidation())
                {
                    await SaveAction(isReturn);
                }
            }
        }

        /// <summary>
        /// Stores the chosen record's key as a string twice: in StartingValues under the controller
        /// name, and in the Result of the parameter whose Value is that name. The parameter is
        /// created if none matches.
        /// </summary>
        private void SelectSbe(PelvevanBusinessEntity sbe, UserAction userAction)
        {
            userAction.DebugConfiguration.StartingValues[userAction.TargetController] = sbe.Data.KeyProperty.ValueToString;
            PelvevanParameter pelvevanParameter;
            userAction.DebugConfiguration.Parameters ??= new List<PelvevanParameter>();
            pelvevanParameter =
                userAction.DebugConfiguration.Parameters.FirstOrDefault(x =>
                    x.Value == userAction.TargetController);
            if (pelvevanParameter == null)
            {
                userAction.DebugConfiguration.Parameters.Add(new PelvevanParameter
                {
                    Value = userAction.TargetController,
                    Result = sbe.Data.KeyProperty.ValueToString
                });
            }
            else
            {
                pelvevanParameter.Result = sbe.Data.KeyProperty.ValueToString;
            }
        }

        /// <summary>
        /// Only published starting actions are validated. Every other action returns true and is
        /// saved directly. Example: results containing only a Warning pass and the flow is
        /// submitted; a single Error or Critical entry opens the popup and returns false.
        /// </summary>
        private async Task<bool> SavePublishValidation()
        {

            if (MainAction is IStartingAction action)
            {
                if (action.Published)
                {
                    saveValidationResults = actionService.ValidateAction(Solution, MainAction);

                    try
                    {
                        // A YAML generation failure here only raises a warning toast and does not
                        // affect whether the save goes ahead.
                        actionFlowCompiler.Decompile(MainAction);
                    }
                    catch (Exception ex)
                    {
                        toastService.ShowWarning(
                            $"YAML specification could not be generated: {ex.Message}");
                    }

                    // Only Error or Critical errors block the save. Other error types pass
                    // validation.
                    if (saveValidationResults.Any(result => result.Errors.Any(error => error.ErrorType == ErrorType.Error || error.ErrorType == ErrorType.Critical)))
                    {
                        saveValidationPopup = true;
                        return false;
                    }
                    else
                    {
                        // Submission happens before SaveAction. A submission failure is caught
                        // inside SubmitActionFlow and shown as an error toast, and the save still
                        // continues.
                        SubmitActionFlow();
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Catches every exception from the submission and reports it as an error toast, so it
        /// never throws to its callers.
        /// </summary>
        private async Task SubmitActionFlow()
        {
            try
            {
                await actionFlowDataCollectionService.SubmitAsync(MainAction);
            }
            catch (Exception ex)
            {
                toastService.ShowError(
                    $"Action flow could not be submitted: {ex.Message}");
            }
        }

        /// <summary>
        /// Stores the return choice first so the name dialog can repeat it. An invalid name opens
        /// the name dialog, with error already set, instead of saving. After a successful save,
        /// Save and Return does a full reload to ReturnUrl when one is given, otherwise it
        /// navigates within the app to the solution's actions page.
        /// </summary>
        private async Task SaveAction(bool isReturn)
        {
            saveAndReturnConfirmation = isReturn;
            if (IsActionNameValid(MainAction.Name))
            {
                await actionService.SaveAction(Solution, MainAction);
                toastService.ShowSuccess($"Action:{MainAction.Name} saved successfuly");
                savePopup = false;
                if (isReturn)
                {
                    if (!string.IsNullOrEmpty(ReturnUrl)) navManager.NavigateTo(ReturnUrl, true);
                    else navManager.NavigateTo($"editor/{Solution.Configuration.ID}/actions", false, false);
                }
            }
            else
            {
                savePopup = true;
            }
        }

        /// <summary>
        /// Clears the drawn connection lines through the JavaScript function removeLines, then
        /// navigates away in the same way as Save and Return, without saving.
        /// </summary>
        private async Task Cancel()
        {
            await jsRuntime.InvokeVoidAsync("removeLines");
            if (!string.IsNullOrEmpty(ReturnUrl)) navManager.NavigateTo(ReturnUrl, true);
            else navManager.NavigateTo($"editor/{Solution.Configuration.ID}/actions", false, false);

        }

        /// <summary>
        /// An empty name is rejected outright. Otherwise the name is compared, trimmed and
        /// lower-cased, with actions of the same starting type, excluding this action by ActionId.
        /// Example: "Order Flow " clashes with another user action named "order flow", but not with
        /// an event action of that name. If MainAction matches none of the four types, the list
        /// stays empty and any non-empty name passes.
        /// </summary>
        private bool IsActionNameValid(string actionName)
        {
            if (string.IsNullOrEmpty(actionName))
            {
                error = "Name is empty!";
                return false;
            }
            else
            {
                var actions = solutionService.GetSolutionConfigurations(Solution).Actions.ToList();
                List<IAction> duplicateError = new List<IAction>();

                //Separetely Check a.ActionId != MainAction.ActionId because of saveAs method on the same action.
                switch (MainAction)
                {
                    case UserAction userAction:
                        duplicateError = actions.Where(a => a is UserAction && a.ActionId != MainAction.ActionId).ToList();
                        break;
                    case EventAction _:
                        duplicateError =
                            actions.Where(a => a is EventAction && a.ActionId != MainAction.ActionId).ToList();
                        break;
                    case BackgroundAction _:
                        duplicateError = actions.Where(a =>
                            a is BackgroundAction && a.ActionId != MainAction.ActionId).ToList();
                        break;
                    case MethodAction _:
                        duplicateError = actions.Where(a =>
                            a is MethodAction && a.ActionId != MainAction.ActionId).ToList();
                        break;
                }

                // Both sides are trimmed and lower-cased, so names differing only in case or
                // surrounding spaces count as duplicates.
                if (duplicateError.Any(a => a.Name.ToLower().Trim() == actionName.ToLower().Trim()))
                {
                    error = "Duplicated Name";
                    return false;
                }

                error = "";
                return true;
            }
        }

        /// <summary>
        /// The layout is reset only when the user confirms with the Reset button.
        /// </summary>
        async Task ResetLayoutConfirmation()
        {
            bool isResetConfirme = await dialogService.ConfirmAsync("Do you want to reset actions ?", "Reset Layout Confirmation",
                new DialogOptions()
                {
                    PrimaryButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Reset"
                    },
                    CancelButtonOptions = new DialogButtonOptions()
                    {
                        Content = "Cancel"
                    }
                });
            if (isResetConfirme)
            {
                NodeGraphEditState.ResetLayout();
            }

        }

        /// <summary>
        /// Toggles the collapsed state and keeps the CSS class matching it.
        /// </summary>
        void CollapseActionsBar()
        {
            isCollapsed = !isCollapsed;
            collapse = isCollapsed ? "collapsed" : "";

        }

        /// <summary>
        /// Navigates within the app to a path made of the target controller name.
        /// </summary>
        void ShowUserActionPreview(string source)
        {
            navManager.NavigateTo("/" + source, false, false);
        }

        /// <summary>
        /// Always opens the YAML dialog. The result is either the canonical YAML or an error
        /// message, and a missing main action is reported through the same error path.
        /// </summary>
        private void ShowYamlSpecification()
        {
            MainAction = NodeGraphEditState.MainAction as IAction;
            yamlSpecification = "";
            yamlSpecificationError = "";

            try
            {
                if (MainAction == null)
                {
                    throw new InvalidOperationException("The action graph has no starting action.");
                }

                yamlSpecification = actionFlowCompiler.Decompile(MainAction).CanonicalYaml;
            }
            catch (Exception ex)
            {
                yamlSpecificationError = $"Unable to generate the YAML specification: {ex.Message}";
            }

            showYamlPopup = true;
        }

        /// <summary>
        /// For user actions, the first starting value is the controller entry seeded in
        /// OnParametersSetAsync, which stays null until SelectSbe fills it. For method actions, any
        /// required variable with an empty Variable blocks the run. Only when both checks pass is
        /// the dialog closed and the debug run started.
        /// </summary>
        private async Task ConfirmDebugParameter()
        {
            if (MainAction is UserAction userAction && userAction.DebugConfiguration.StartingValues.FirstOrDefault().Value == null)
            {
                debugError = "Controller not selected";
                return;
            }

            if (MainAction is MethodAction methodAction && methodAction.RequiredIncomingVariablesMeta.Any(x => string.IsNullOrEmpty(x.Variable)))
            {
                debugError = "One or More Parameters are empty";
                return;
            }

            showDebugPopup = false;
            debugModeStarted = true;

            await ActionDebugHandler.RunDebug();
        }

        /// <summary>
        /// Positions are saved first. The new name must pass the duplicate check and differ from
        /// this action's stored name. On success the page does a full reload into the graph editor
        /// for the new action's id. StateHasChanged re-renders so a rejection message shows in the
        /// dialog.
        /// </summary>
        private async Task SaveAs()
        {
            await SavePositions();
            MainAction = NodeGraphEditState.MainAction as IAction;
            if (IsActionNameValid(saveAsActionName) && !IsCurrentActionName(saveAsActionName))
            {
                var savedAsAction = await actionService.SaveAs(Solution, MainAction, saveAsActionName);
                if (savedAsAction != null)
                {
                    toastService.ShowSuccess("Action successfuly saved");
                    saveAsActionName = "";
                    saveAsPopup = false;

                    navManager.NavigateTo($"/grapheditor/{Solution.Configuration.ID}/{savedAsAction.ActionId}", true);
                }
            }
            StateHasChanged();
        }

        /// <summary>
        /// Returns true and sets the error only when the stored name of this action matches the
        /// given name, trimmed and lower-cased. An action with no stored entry yet returns false.
        /// </summary>
        private bool IsCurrentActionName(string actionName)
        {
            var storedName = solutionService.GetSolutionConfigurations(Solution).Actions.FirstOrDefault(a => a.ActionId == MainAction.ActionId)?.Name;
            if (storedName == null || storedName.ToLower().Trim() != actionName.ToLower().Trim())
            {
                return false;
            }

            error = "Duplicated Name";
            return true;
        }

        /// <summary>
        /// Null until the first keystroke in the search box. It is cascaded to the palette as
        /// "SearchItem".
        /// </summary>
        private string searchField;
        private void SearchFieldChanged(string search)
        {
            searchField = search;
            // Re-renders so the new search text is cascaded to the palette at once.
            StateHasChanged();
        }

        private void CloseDebugPopup()
        {
            showDebugPopup = false;
            debugModeStarted = true;
        }

        /// <summary>
        /// User actions always go through the parameter dialog, because a controller record has to
        /// be chosen. Method actions go through it only when they have required variables. Any
        /// other starting action runs immediately.
        /// </summary>
        private async Task RunDebug()
        {
            if (ActionDebugHandler.StartingAction is UserAction action)
            {
                showDebugPopup = true;
                return;
            }

            if (ActionDebugHandler.StartingAction is MethodAction methodAction &&
                methodAction.RequiredIncomingVariablesMeta.Count > 0)
            {
                showDebugPopup = true;
                return;
            }

            await ActionDebugHandler.RunDebug();
        }
    }
}
