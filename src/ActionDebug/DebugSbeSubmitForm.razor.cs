/*
 * Shows a modal entity-edit dialog whenever the cascaded debug handler raises a form-submit
 * request, then reports the user's outcome back through the request's TaskCompletionSource.
 * OnInitializedAsync subscribes to the handler's OnSbeFormSubmit event. OnUpdateFormRequest builds
 * an SbeEditState from the request parameters, keeps the completion and cancellation sources, and
 * sets ShowDialog so BuildRenderTree draws the dialog. When the embedded BEView reports
 * completion, OnEditFinish hides the dialog and completes the task as Canceled or Success. Dispose
 * unsubscribes and cancels the stored token source if it is still active.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelvevan.Blazor.Components.BusinessEntity.BeViewComponents;
using Syncfusion.Blazor.Popups;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.BusinessControllers;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Template;
using Pelvevan.Models.ViewModels;
using Pelvevan.Services;
using System.Collections.Generic;
using System.Threading;
using Pelvevan.Blazor.ExtendedServices;
using Pelvevan.BusinessEntities;
using Pelvevan.Core;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug
{
    public class DebugSbeSubmitForm : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Gates rendering entirely: while false, BuildRenderTree emits nothing.
        /// </summary>
        private bool ShowDialog = false;
        private CancellationTokenSource cancellationTokenSource;

        [CascadingParameter(Name = "ActionDebugHandler")]
        public ActionDebugHandler? ActionDebugHandler { get; set; }
        public SbeEditState? FormEditState { get; set; }
        [Parameter] 
        public string? UserActionId { get; set; }

        [Inject] private IServiceProvider serviceProvider { get; set; }
        [Inject] private ISolutionService solutionService { get; set; }
        public List<PelvevanComboBoxModel> ValidationMessages { get; set; } = new();
        public UpdateEntityFormAction? UpdateEntity { get; set; }


        private EditContext? editContext;
        private ValidationMessageStore? messageStore;
        private TaskCompletionSource<PelvevanActionResult>? taskCompletion;
        private PelvevanActionResult? PelvevanActionResult;

        /// <summary>
        /// The dialog cascades FormEditState under the name "SbeEditState" to a BEView, whose
        /// completion callback routes to OnEditFinish.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowDialog)
            {
                builder.OpenComponent<SfDialog>(0);
                builder.AddComponentParameter(1, "Width", "80%");
                builder.AddComponentParameter(2, "Visible", true);
                builder.AddComponentParameter(3, "IsModal", true);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<CascadingValue<SbeEditState>>(5);
                    dialogBuilder.AddComponentParameter(6, "Value", FormEditState);
                    dialogBuilder.AddComponentParameter(7, "Name", "SbeEditState");
                    dialogBuilder.AddComponentParameter(8, "ChildContent", (RenderFragment)(valueBuilder =>
                    {
                        valueBuilder.OpenComponent<BEView>(9);
                        // The parameter name string must match a parameter on BEView as written,
                        // since Blazor rejects unknown component parameters at render time.
                        valueBuilder.AddComponentParameter(10, "OnCompelete", EventCallback.Factory.Create<string>(this, OnEditFinish));
                        valueBuilder.CloseComponent();
                    }));
                    dialogBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override Task OnInitializedAsync()
        {
            if (ActionDebugHandler is not null)
            {
                // Without a cascaded handler no subscription is made, so this component never
                // opens a dialog.
                ActionDebugHandler.OnSbeFormSubmit += OnUpdateFormRequest;
            }

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Stores both sources first so that OnEditFinish can complete the caller's task and
        /// Dispose can cancel it later.
        /// </summary>
        private async void OnUpdateFormRequest(PelvevanActionRequest request, TaskCompletionSource<PelvevanActionResult> taskCompletionSource, CancellationTokenSource ct)
        {
            cancellationTokenSource = ct;
            this.taskCompletion = taskCompletionSource;

            // Parameters are read by fixed keys; `as` yields null on a type mismatch, and
            // pelvevanBc and formAction are dereferenced below without checks.
            var pelvevanBc = request.Parameters["PelvevanBusinessController"] as PelvevanBusinessController;
            var businessEntity = request.Parameters["PelvevanBusinessEntity"] as PelvevanBusinessEntity;
            var formAction = request.Parameters["IEntityFormAction"] as IEntityFormAction;

            BeCard? beCard = null;
            // A card is looked up only when a card template is configured, matching ControlId's
            // string form against it; with no match, beCard stays null.
            if (pelvevanBc.MainBusinessEntity.Data.Configuration.CardTemplate is not null)
            {
                var config = solutionService.GetSolutionConfigurations(Solution);
                beCard = config.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == pelvevanBc.MainBusinessEntity.Data.Configuration.CardTemplate);
            }

            FormEditState = new SbeEditState(Solution, pelvevanBc, businessEntity, beCard, serviceProvider);
            FormEditState.ShowAsActionForm = true;

            // Notification and error suppression are copied only when the form action also
            // implements IEntityAction; otherwise the defaults from SbeEditState remain.
            FormEditState.UpdateOnConfirm = formAction.UpsertOnConfirm;
            
            if (formAction is IEntityAction entityAction)
            {
                FormEditState.SuppressActionNotification = entityAction.SuppressNotification ;
                FormEditState.SuppressActionError = entityAction.SuppressError;
            }

            FormEditState.EditMode = true;
            ShowDialog = true;
            // InvokeAsync runs StateHasChanged on the renderer's dispatcher, because the event may
            // be raised outside it.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnEditFinish(string value)
        {
            // A null value means the user cancelled; any non-null string, even an empty one,
            // counts as success and returns the edited entity's Data.
            PelvevanActionResult = new();

            if (value is null)
            {
                PelvevanActionResult.Result = PelvevanActionResult.PelvevanActionsResults.Canceled;
            }
            else
            {
                PelvevanActionResult.Result = PelvevanActionResult.PelvevanActionsResults.Success;
                PelvevanActionResult.ResultObject = FormEditState.Sbe.Data;
            }

            // The dialog is hidden and re-rendered before the result is set, so an awaiting caller
            // resumes only after it closes.
            ShowDialog = false;            
            await InvokeAsync(StateHasChanged);
            taskCompletion?.SetResult(PelvevanActionResult);
        }

        /// <summary>
        /// Unsubscribing stops the handler from calling into a disposed component, and cancelling
        /// the stored source stops any flow still waiting on this form.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (ActionDebugHandler is not null)
            {
                ActionDebugHandler.OnSbeFormSubmit -= OnUpdateFormRequest;
            }

            if (cancellationTokenSource is not null && !cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
