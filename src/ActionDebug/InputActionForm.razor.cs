/*
 * Shows a modal input dialog whenever the cascaded ActionDebugHandler raises OnInputActionRequest,
 * and reports the user's decision through the TaskCompletionSource passed with that request.
 * OnInitializedAsync subscribes to the event. The event handler stores the action, completion
 * source and cancellation source, builds a fresh EditContext with its ValidationMessageStore, and
 * turns the dialog on. Submitting runs InputValidation through EditContext.Validate and completes
 * the task with true only when validation passes. The discard button or closing the dialog
 * completes it with false. Dispose unsubscribes and cancels the stored token source if it is not
 * already cancelled.
 */
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevan.Blazor.Components.General.InputForm;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.Popups;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug;

public class InputActionForm : PelvevanSolutionComponentBase, IDisposable
{
    /// <summary>
    /// Gates the whole render tree: while false BuildRenderTree emits nothing, so hiding the dialog
    /// removes it from the page.
    /// </summary>
    private bool ShowDialog = false;
    [CascadingParameter(Name = "ActionDebugHandler")]
    public ActionDebugHandler ActionDebugHandler { get; set; }
    [Parameter]
    public string ActionId { get; set; }
    /// <summary>
    /// Each entry is routed to the input whose Id equals the entry's StringValue.
    /// </summary>
    public List<Pelvevan.Models.ViewModels.PelvevanComboBoxModel> ValidationMessages { get; set; } = new List<Pelvevan.Models.ViewModels.PelvevanComboBoxModel>();

    /// <summary>
    /// Replaced by each request; Dispose cancels whichever one was stored last.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;

    /// <summary>
    /// Gets or sets the InputAction property.
    /// </summary>
    /// <value>The InputAction property gets/sets the value of the property.</value>
    public InputAction InputAction { get; set; }

    /// <summary>
    /// Recreated per request, so field state and messages from an earlier action do not carry over.
    /// </summary>
    private EditContext editContext;
    private ValidationMessageStore messageStore;
    private TaskCompletionSource<bool> taskCompletion;

    /// <summary>
    /// Sequence numbers are fixed per source position, so the loop reuses 22 to 25 for every
    /// parameter, as the diffing algorithm expects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!ShowDialog)
            return;

        builder.OpenComponent<SfDialog>(0);
        builder.AddComponentParameter(1, "Width", "50%");
        // Always true because visibility is decided by ShowDialog, not by the dialog component.
        builder.AddComponentParameter(2, "Visible", true);
        builder.AddComponentParameter(3, "IsModal", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<EditForm>(5);
            dialogBuilder.AddComponentParameter(6, "EditContext", editContext);
            // The confirm button has no type attribute, so it acts as the form's submit button and
            // triggers this callback; the discard button sets type="button" to avoid submitting.
            dialogBuilder.AddComponentParameter(7, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            dialogBuilder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<ValidationSummary>(9);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(10, "\n            ");
                formBuilder.OpenComponent<DataAnnotationsValidator>(11);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(12, "\n            ");

                formBuilder.OpenElement(13, "div");
                formBuilder.AddAttribute(14, "class", "p-4");
                formBuilder.OpenElement(15, "div");
                formBuilder.AddAttribute(16, "class", "d-flex w-100 justify-content-center");
                formBuilder.OpenElement(17, "b");
                formBuilder.AddContent(18, InputAction.Label.Value);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(19, "\n                ");
                formBuilder.OpenElement(20, "div");
                formBuilder.AddAttribute(21, "class", "row");
                foreach (var inputControl in InputAction.InputParameters)
                {
                    formBuilder.OpenComponent<InputFormComponent>(22);
                    // Passes each input only the messages addressed to its own parameter Id.
                    formBuilder.AddComponentParameter(23, "ValidationMessages", ValidationMessages.Where(x => x.StringValue == inputControl.Id).ToList());
                    formBuilder.AddComponentParameter(24, "InputAction", InputAction);
                    formBuilder.AddComponentParameter(25, "InputParameter", inputControl);
                    formBuilder.CloseComponent();
                }
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(26, "\n            ");

                formBuilder.OpenElement(27, "div");
                formBuilder.AddAttribute(28, "class", "d-flex justify-content-end");

                var confirmStyle = InputAction.ConfirmButtonStyle;
                formBuilder.OpenElement(29, "button");
                formBuilder.AddAttribute(30, "class", string.IsNullOrEmpty(confirmStyle.ButtonClass) ? "btn btn-primary btn-sm" : confirmStyle.ButtonClass);
                // Fallback label when the style gives neither icon nor text; the later branches
                // still run after it.
                if (string.IsNullOrEmpty(confirmStyle.Icon) && string.IsNullOrEmpty(confirmStyle.ButtonText))
                    formBuilder.AddMarkupContent(31, "<span>Save</span>");
                // IconFirst puts the icon before the text; the matching branch after the span puts
                // it after.
                if (confirmStyle.IconFirst && confirmStyle.Icon != "")
                {
                    formBuilder.OpenElement(32, "i");
                    formBuilder.AddAttribute(33, "class", confirmStyle.Icon);
                    formBuilder.CloseElement();
                }
                // IconOnly suppresses the text span, leaving just the icon.
                if (!confirmStyle.IconOnly)
                {
                    formBuilder.OpenElement(34, "span");
                    formBuilder.AddContent(35, confirmStyle.ButtonText);
                    formBuilder.CloseElement();
                }
                if (!confirmStyle.IconFirst && confirmStyle.Icon != "")
                {
                    formBuilder.OpenElement(36, "i");
                    formBuilder.AddAttribute(37, "class", confirmStyle.Icon);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(38, "\n                ");

                var discardStyle = InputAction.DiscardButtonStyle;
                formBuilder.OpenElement(39, "button");
                formBuilder.AddAttribute(40, "type", "button");
                // " ms-2" is appended to custom classes too, keeping a gap from the confirm
                // button.
                formBuilder.AddAttribute(41, "class", (string.IsNullOrEmpty(discardStyle.ButtonClass) ? "btn btn-warning btn-sm" : discardStyle.ButtonClass) + " ms-2");
                formBuilder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                if (string.IsNullOrEmpty(discardStyle.Icon) && string.IsNullOrEmpty(discardStyle.ButtonText))
                    formBuilder.AddMarkupContent(43, "<span>Cancel</span>");
                if (discardStyle.IconFirst && discardStyle.Icon != "")
                {
                    formBuilder.OpenElement(44, "i");
                    formBuilder.AddAttribute(45, "class", discardStyle.Icon);
                    formBuilder.CloseElement();
                }
                if (!discardStyle.IconOnly)
                {
                    formBuilder.OpenElement(46, "span");
                    formBuilder.AddContent(47, discardStyle.ButtonText);
                    formBuilder.CloseElement();
                }
                if (!discardStyle.IconFirst && discardStyle.Icon != "")
                {
                    formBuilder.OpenElement(48, "i");
                    formBuilder.AddAttribute(49, "class", discardStyle.Icon);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            dialogBuilder.CloseComponent();
            dialogBuilder.AddMarkupContent(50, "\n        ");
            dialogBuilder.OpenComponent<DialogEvents>(51);
            // Closing the dialog by its own means goes through Cancel too, so the waiting task
            // still completes with false.
            dialogBuilder.AddComponentParameter(52, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, Cancel));
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override Task OnInitializedAsync()
    {
        // Subscribes only when a handler is cascaded; without one the dialog never opens.
        if (ActionDebugHandler != null)
            ActionDebugHandler.OnInputActionRequest += OnInputActionRequest;
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Declared async void so it can serve as an event handler; the raiser cannot await it. The
    /// token source is stored before the 100 ms delay, so a Dispose during the delay can still
    /// cancel it.
    /// </summary>
    private async void OnInputActionRequest(InputAction inputAction, TaskCompletionSource<bool> taskCompletionSource,
        CancellationTokenSource ct)
    {
        cancellationTokenSource = ct;
        await Task.Delay(100);
        InputAction = inputAction;
        taskCompletion = taskCompletionSource;
        if (InputAction != null)
        {
            // The validation handler is attached to the new context only, so each request's
            // context validates its own InputAction.
            editContext = new EditContext(InputAction);
            messageStore = new ValidationMessageStore(editContext);
            editContext.OnValidationRequested += InputValidation;
        }
        ShowDialog = true;
        // InvokeAsync marshals the rerender onto the renderer's context, since the event may be
        // raised from elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Runs on every Validate call; clearing the store first keeps messages from piling up across
    /// repeated submits.
    /// </summary>
    private void InputValidation(object x, ValidationRequestedEventArgs args)
    {
        messageStore.Clear();

        foreach (var parameter in InputAction.InputParameters )
        {
            // A value counts as empty when it is null or its string form is empty; for example,
            // the number 0 becomes "0" and passes.
            if (parameter.IsRequired && (
                    parameter.InputValue == null ||
                    string.IsNullOrEmpty(parameter.InputValue.ToString())
                ))
                messageStore?.Add(() => parameter, $"{parameter.Label.Result} field is empty");

            if (parameter.InputSettings is InputTextSettings settings)
            {
                if (settings.ExpressionValidations != null && settings.ExpressionValidations.Count > 0)
                    foreach (var settingsExpressionValidation in settings.ExpressionValidations)
                    {
                        // Each expression is tested case-insensitively against the value's string
                        // form, with null treated as "". A match anywhere suffices unless the
                        // pattern is anchored, so "\d" accepts "ab1". A null expression becomes
                        // "", which matches every input. Each failing expression adds its own
                        // message.
                        if (!Regex.IsMatch(parameter.InputValue?.ToString() ?? "", settingsExpressionValidation.Expression??"", RegexOptions.IgnoreCase) )
                            messageStore?.Add(() => parameter, String.IsNullOrEmpty(settingsExpressionValidation.ErrorMessage)?"There is an error in form":settingsExpressionValidation.ErrorMessage );
                    }
            }
        }
    }
    /// <summary>
    /// Validate raises OnValidationRequested, which runs InputValidation along with the
    /// DataAnnotationsValidator. On failure the dialog stays open so the summary and per-field
    /// messages can show.
    /// </summary>
    private async Task OnSubmit(EditContext editContext)
    {
         if (editContext.Validate())
        {
            taskCompletion.SetResult(true);
            ShowDialog = false;
        }
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Hides the dialog and completes the waiting task with false, the same result whether the
    /// discard button or the dialog's close was used.
    /// </summary>
    private async Task Cancel()
    {
        ShowDialog = false;
        taskCompletion.SetResult(false);
    }
    /// <summary>
    /// Unsubscribing stops the handler from reaching a disposed component. Cancelling the last
    /// stored source signals that the dialog is gone, and the IsCancellationRequested check avoids
    /// cancelling it twice.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (ActionDebugHandler != null)
            ActionDebugHandler.OnInputActionRequest -= OnInputActionRequest;
        if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            cancellationTokenSource.Cancel();
    }
}
