/*
 * Renders an edit button and a modal Syncfusion dialog for editing one IAction. The dialog shows a
 * shared name/description section, then an editor chosen by the action's runtime type. The dialog
 * is visible only while showEditPopup is true. It can open from the button, from
 * NodeGraphEditState events that carry this action's id, or on first render when the shared
 * ShowMainActionEditor flag is set. Every close route (Save, Cancel, the dialog's own close, an
 * external close event) goes through ClosePopup, which revalidates, notifies the parent and may
 * request a layout change. Event subscriptions made in OnInitialized are removed in Dispose.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Services;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionEditPopupComponent : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Two-way bound to the dialog's Visible parameter. ClosePopup also uses it as a guard, so
        /// a close that arrives when the popup is already hidden does nothing.
        /// </summary>
        private bool showEditPopup = false;
        /// <summary>
        /// Shown above the edit section when non-empty. Save clears it on every click and sets it
        /// only when the name is missing.
        /// </summary>
        private string error = "";
        /// <summary>
        /// Set only by OnActionEditPopupOpen and kept until the next such call. When true,
        /// ClosePopup skips the layout-change notification.
        /// </summary>
        private bool isSubEditAction = false;

        /// <summary>
        /// Must be non-null with a non-null DisplayName, because rendering dereferences both
        /// directly.
        /// </summary>
        [Parameter]
        public IAction Action { get; set; }

        [Inject]
        private IActionService actionService { get; set; }

        /// <summary>
        /// Receives the edited action each time ClosePopup gets past its visibility guard.
        /// </summary>
        [Parameter]
        public EventCallback<IAction> OnCloseDialog { get; set; }

        /// <summary>
        /// Must be cascaded under this name. OnInitialized, OnAfterRender, RenameAction, Revalidate
        /// and Dispose all dereference it without a null check.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public Blazor.Editor.Data.NodeGraphEditState NodeGraphEditState { get; set; }

        /// <summary>
        /// Builds the render tree by hand with fixed sequence numbers that Blazor's diffing relies
        /// on. They must stay unique and constant across renders: 0–18 and 136–138 are used here,
        /// 19–30 by RenderHeader, 32–45 and 118–135 by RenderContent, and 46–117 by
        /// RenderActionEditor.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "edit-button");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-sm ms-1 pe-1");
            // Only sets the flag. The EventCallback re-renders the component afterwards, which
            // passes Visible = true to the dialog.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showEditPopup = true));
            builder.AddMarkupContent(5, "<i class=\"fas fa-edit\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n");

            builder.OpenComponent<SfDialog>(7);
            // Adds a per-type CSS class built from the display name with spaces removed; for
            // example "Set Variable" gives "actionHeader SetVariable".
            builder.AddComponentParameter(8, "CssClass", "actionHeader " + Action.DisplayName.Replace(" ", ""));
            builder.AddComponentParameter(9, "IsModal", true);
            builder.AddComponentParameter(10, "ShowCloseIcon", true);
            builder.AddComponentParameter(11, "CloseOnEscape", true);
            builder.AddComponentParameter(12, "Width", "70%");
            builder.AddComponentParameter(13, "AllowDragging", true);
            builder.AddComponentParameter(14, "Visible", showEditPopup);
            // Keeps the flag in sync when the dialog hides itself, for example through the close
            // icon or Escape.
            builder.AddComponentParameter(15, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showEditPopup = value));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(17);
                // Header and Content are passed as method groups; each writes into the
                // DialogTemplates builder with its own sequence range.
                dialogBuilder.AddAttribute(18, "Header", (RenderFragment)RenderHeader);
                dialogBuilder.AddAttribute(31, "Content", (RenderFragment)RenderContent);
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(136, "\n    ");
                dialogBuilder.OpenComponent<DialogEvents>(137);
                // Routes dialog-initiated closes through ClosePopup so the parent callback and
                // revalidation run there too.
                dialogBuilder.AddComponentParameter(138, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, ClosePopup));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "action-header");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "header-name");
            builder.AddMarkupContent(23, "\n                    Edit ");
            builder.AddContent(24, Action.DisplayName);
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n                ");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "header-validation");
            // Keeps clicks inside the validation status from bubbling to enclosing elements of the
            // header.
            builder.AddEventStopPropagationAttribute(28, "onclick", true);
            builder.OpenComponent<ActionValidationStatusComponent>(29);
            builder.AddComponentParameter(30, "Action", Action);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "editor-inner");
            // Input and change events from any nested editor bubble up to this div and trigger
            // graph-wide revalidation, so the validation status updates while the user types.
            builder.AddAttribute(34, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Revalidate));
            builder.AddAttribute(35, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Revalidate));
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "table-container  p-2 w-100");
            if (!string.IsNullOrEmpty(error))
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "text-danger font-weight-bold");
                builder.AddContent(40, error);
                builder.CloseElement();
            }
            builder.OpenComponent<BaseEditSectionComponent>(41);
            builder.AddComponentParameter(42, "ActionName", Action.Name);
            // The name goes through RenameAction rather than a direct assignment, because other
            // nodes' pass-on variables depend on it.
            builder.AddComponentParameter(43, "ActionNameChanged", EventCallback.Factory.Create<string>(this, RenameAction));
            builder.AddComponentParameter(44, "Description", Action.Description);
            // The description is written straight onto the action, with no refresh or revalidation
            // of its own.
            builder.AddComponentParameter(45, "DescriptionChanged", EventCallback.Factory.Create<string>(this, value => Action.Description = value));
            builder.CloseComponent();
            // Places the type-specific editor inside the same container, below the
            // name/description section.
            RenderActionEditor(builder);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(118, "\n            ");
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "editor-buttons");
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "save ");
            builder.OpenElement(123, "button");
            builder.AddAttribute(124, "class", "btn btn-success");
            builder.AddAttribute(125, "type", "button");
            // Save enforces a non-empty name before closing.
            builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddContent(127, "Save");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(128, "\n                ");
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "cancel");
            builder.OpenElement(131, "button");
            builder.AddAttribute(132, "class", "btn btn-secondary");
            builder.AddAttribute(133, "type", "button");
            // Cancel closes without the name check. Values already written to Action by the
            // callbacks above are not reverted here.
            builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopup));
            builder.AddContent(135, "Cancel");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderActionEditor(RenderTreeBuilder builder)
        {
            // The first matching case wins, so any type that derives from another listed type must
            // appear above it. ILoopDependable comes last as an interface match. An action
            // matching no case gets no type-specific editor. Each case uses two sequence numbers,
            // n and n+1, so the numbers step by 2 from 46 to 117.
            switch (Action)
            {
                case UserAction userAction:
                    // The parameter name string must match a parameter property on the target
                    // component; Blazor throws at render time if it doesn't.
                    AddEditor<UserActions.UserActionEditComponent>(builder, 46, "UserAction", userAction);
                    break;
                case EventAction eventAction:
                    AddEditor<EventActions.EventActionEditComponent>(builder, 48, "EventAction", eventAction);
                    break;
                case BackgroundAction backgroundAction:
                    AddEditor<BackgroundWorkerActions.BackgroundWorkerEditComponent>(builder, 50, "BackgroundAction", backgroundAction);
                    break;
                case SetVariableAction setVariableAction:
                    AddEditor<SetVariableActions.SetVariableActionEditComponent>(builder, 52, "SetVariableAction", setVariableAction);
                    break;
                case MethodAction methodAction:
                    AddEditor<MethodActions.MethodActionEditComponent>(builder, 54, "MethodAction", methodAction);
                    break;
                case MethodCallerAction methodCallerAction:
                    AddEditor<MethodCallerActions.MethodCallerActionEditComponent>(builder, 56, "MethodCallerAction", methodCallerAction);
                    break;
                case ToastAction toastAction:
                    AddEditor<ToastActions.ToastEditComponent>(builder, 58, "ToastAction", toastAction);
                    break;
                case NavigationAction navigationAction:
                    AddEditor<NavigationActions.NavigationEditComponent>(builder, 60, "NavigationAction", navigationAction);
                    break;
                case DelayAction delayAction:
                    AddEditor<DelayActions.DelayEditComponent>(builder, 62, "DelayAction", delayAction);
                    break;
                case GetEntityAction getEntityAction:
                    AddEditor<GetEntityActions.GetEntityActionEditComponent>(builder, 64, "GetEntityAction", getEntityAction);
                    break;
                case WhileLoopAction whileLoopAction:
                    AddEditor<WhileLoopActions.WhileLoopActionEditComponent>(builder, 66, "WhileLoopAction", whileLoopAction);
                    break;
                case IfAction ifAction:
                    AddEditor<IfActions.IfActionEditComponent>(builder, 68, "IfAction", ifAction);
                    break;
                case GetEntityListAction getEntityListAction:
                    // This parameter name deliberately differs from the action type name, so check
                    // it against the editor component when renaming.
                    AddEditor<GetEntityListActions.GetEntityListActionEditComponent>(builder, 70, "GetEntitiesListAction", getEntityListAction);
                    break;
                case LoopAction loopAction:
                    AddEditor<LoopActions.LoopActionEditComponent>(builder, 72, "LoopAction", loopAction);
                    break;
                case LoadingAction loadingAction:
                    AddEditor<LoadingActions.LoadingActionEditComponent>(builder, 74, "LoadingAction", loadingAction);
                    break;
                case GetLookupAction getLookupAction:
                    AddEditor<GetLookupActions.GetLookupActionEditComponent>(builder, 76, "GetLookupAction", getLookupAction);
                    break;
                case UpdateEntityAction updateEntityAction:
                    AddEditor<UpdateActions.UpdateActionEditComponent>(builder, 78, "UpdateAction", updateEntityAction);
                    break;
                case UpdateEntityFormAction updateEntityFormAction:
                    AddEditor<UpdateEntityFormActions.UpdateEntityFormActionEditPopup>(builder, 80, "UpdateEntityFormAction", updateEntityFormAction);
                    break;
                case UpdateEntityListAction updateEntityListAction:
                    AddEditor<UpdateEntityListActions.UpdateEntityListActionEditComponent>(builder, 82, "UpdateEntityListAction", updateEntityListAction);
                    break;
                case WebServiceAction webServiceAction:
                    AddEditor<WebServiceActions.WebServiceActionEditComponent>(builder, 84, "WebServiceAction", webServiceAction);
                    break;
                case CreateEntityAction createEntityAction:
                    AddEditor<CreateEntityActions.CreateEntityActionEditComponent>(builder, 86, "CreateEntityAction", createEntityAction);
                    break;
                case CreateEntityFormAction createEntityFormAction:
                    AddEditor<CreateEntityFormActions.CreateEntityFormActionEditPopup>(builder, 88, "CreateEntityFormAction", createEntityFormAction);
                    break;
                case DataParserAction dataParserAction:
                    AddEditor<DataParserActions.DataParserActionEditComponent>(builder, 90, "DataParserAction", dataParserAction);
                    break;
                case InputAction inputAction:
                    AddEditor<InputActions.InputActionEditPopup>(builder, 92, "InputAction", inputAction);
                    break;
                case ConfirmAction confirmAction:
                    AddEditor<ConfirmActions.ConfirmActionEditComponent>(builder, 94, "ConfirmAction", confirmAction);
                    break;
                case AlertAction alertAction:
                    AddEditor<AlertActions.AlertActionEditComponent>(builder, 96, "AlertAction", alertAction);
                    break;
                case DeleteEntityAction deleteEntityAction:
                    AddEditor<DeleteEntityActions.DeleteEntityActionEditComponent>(builder, 98, "DeleteEntityAction", deleteEntityAction);
                    break;
                case DownloadAction downloadAction:
                    AddEditor<DownloadActions.DownloadActionEditComponent>(builder, 100, "DownloadAction", downloadAction);
                    break;
                case ConvertorAction convertorAction:
                    AddEditor<ConvertorActions.ConvertorActionEditComponent>(builder, 102, "ConvertorAction", convertorAction);
                    break;
                case ExportAction exportAction:
                    AddEditor<ExportActions.ExportActionEditComponent>(builder, 104, "ExportAction", exportAction);
                    break;
                case DeleteEntityListAction deleteEntityListAction:
                    AddEditor<DeleteEntityListActions.DeleteEntityListActionEditComponent>(builder, 106, "DeleteEntityListAction", deleteEntityListAction);
                    break;
                case ReturnAction returnAction:
                    AddEditor<ReturnActions.ReturnActionEditComponent>(builder, 108, "ReturnAction", returnAction);
                    break;
                case SendMailAction sendMailAction:
                    AddEditor<SendMailActions.SendMailActionEditComponent>(builder, 110, "MailAction", sendMailAction);
                    break;
                case SaveFileAction saveFileAction:
                    AddEditor<SaveActions.SaveFileActionEditComponent>(builder, 112, "SaveAction", saveFileAction);
                    break;
                case LoadFileAction loadFileAction:
                    AddEditor<LoadActions.LoadFileActionEditComponent>(builder, 114, "LoadAction", loadFileAction);
                    break;
                case ILoopDependable loopDependableAction:
                    AddEditor<BreakAndContinueActions.LoopBreakEditComponent>(builder, 116, "LoopDependableAction", loopDependableAction);
                    break;
            }
        }

        /// <summary>
        /// Opens TComponent at sequence and sets its single parameter at sequence + 1. This is why
        /// callers space their sequence numbers two apart. The value is passed as object and bound
        /// by name at runtime.
        /// </summary>
        private static void AddEditor<TComponent>(RenderTreeBuilder builder, int sequence, string parameterName, object value)
            where TComponent : IComponent
        {
            builder.OpenComponent<TComponent>(sequence);
            builder.AddComponentParameter(sequence + 1, parameterName, value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets the name, then refreshes the graph's pass-on variables, then revalidates.
        /// Refreshing first lets validation see the variables under the new name.
        /// </summary>
        private void RenameAction(string newName)
        {
            Action.SetName(newName);
            NodeGraphEditState.RefreshPassOnVariables();
            Revalidate();
        }

        /// <summary>
        /// Also used as the oninput/onchange handler; the parameterless overload of
        /// EventCallback.Factory.Create ignores the ChangeEventArgs.
        /// </summary>
        private void Revalidate()
        {
            NodeGraphEditState.InvokeRevalidation();
        }

        /// <summary>
        /// Compares against the node-graph Id, not ActionId. This relies on Action also being an
        /// INodeGraph. Unlike OnActionEditPopupOpen, it leaves isSubEditAction unchanged.
        /// </summary>
        private void OnEditCall(string id)
        {
            INodeGraph graphComponent = Action as INodeGraph;
            if (id == graphComponent.Id)
            {
                showEditPopup = true;
                // These events are raised by shared state outside this component's event handling,
                // so StateHasChanged is dispatched through InvokeAsync onto the renderer's
                // context.
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Records whether this open is a sub-edit before showing the popup, which changes what
        /// ClosePopup does on close.
        /// </summary>
        private void OnActionEditPopupOpen(string id, bool subEditAction)
        {
            if (id == Action.ActionId)
            {
                isSubEditAction = subEditAction;
                showEditPopup = true;
                InvokeAsync(StateHasChanged);
            }
        }

        private void OnActionEditPopupClose(string id)
        {
            if (id == Action.ActionId)
            {
                // ClosePopup and the re-render both run on the renderer's dispatcher, because it
                // changes component state.
                InvokeAsync(() =>
                {
                    ClosePopup();
                    StateHasChanged();
                });
            }
        }

        /// <summary>
        /// The delegates are stored in fields so that Dispose unsubscribes exactly the instances
        /// added here.
        /// </summary>
        protected override void OnInitialized()
        {
            onEditCallHandler = OnEditCall;
            NodeGraphEditState.OnEditCall += onEditCallHandler;

            onActionEditPopupOpenHandler = OnActionEditPopupOpen;
            NodeGraphEditState.OnActionEditPopupOpen += onActionEditPopupOpenHandler;

            onActionEditPopupCloseHandler = OnActionEditPopupClose;
            NodeGraphEditState.OnActionEditPopupClose += onActionEditPopupCloseHandler;
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
        }

        /// <summary>
        /// Only on first render: if the shared flag is set, this instance clears it and opens
        /// itself. Because the flag is cleared, later instances that render afterwards do not open.
        /// OnAfterRender does not re-render on its own, hence the explicit StateHasChanged.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                if (NodeGraphEditState.ShowMainActionEditor)
                {
                    NodeGraphEditState.ShowMainActionEditor = false;
                    showEditPopup = true;
                    InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Runs from the Save button. An empty or null name sets the error and keeps the dialog
        /// open; the click's automatic re-render then shows the message.
        /// </summary>
        private void Save()
        {
            error = "";
            if (!string.IsNullOrEmpty(Action.Name))
            {
                ClosePopup();
            }
            else
            {
                error = "* Please enter name .";
            }
        }

        /// <summary>
        /// Returns at once when already hidden, so overlapping close routes run the body only once.
        /// It revalidates before hiding, then notifies the parent. That InvokeAsync is not awaited,
        /// so an asynchronous parent handler may still be running when this method returns.
        /// </summary>
        private void ClosePopup()
        {
            if (!showEditPopup)
                return;

            Revalidate();
            showEditPopup = false;
            OnCloseDialog.InvokeAsync(Action);
            if (!isSubEditAction)
            {
                // Only main (non-sub) edits ask the graph to re-lay itself out; the
                // null-conditional makes a missing handler a no-op.
                NodeGraphEditState.OnLayoutChange?.Invoke();
            }
        }

        /// <summary>
        /// Delegate instances subscribed in OnInitialized and removed in Dispose.
        /// </summary>
        private Action<string> onEditCallHandler;
        private Action<string, bool> onActionEditPopupOpenHandler;
        private Action<string> onActionEditPopupCloseHandler;

        /// <summary>
        /// Implemented explicitly; Blazor calls it when the component is removed. Unsubscribing
        /// stops the shared edit state from calling into a disposed component.
        /// </summary>
        void IDisposable.Dispose()
        {
            NodeGraphEditState.OnEditCall -= onEditCallHandler;
            NodeGraphEditState.OnActionEditPopupOpen -= onActionEditPopupOpenHandler;
            NodeGraphEditState.OnActionEditPopupClose -= onActionEditPopupCloseHandler;
        }
    }
}
