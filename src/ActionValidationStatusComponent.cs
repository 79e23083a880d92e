/*
 * Shows error and warning markers for one action, and opens ActionValidationResultPopupComponent
 * with that action's validation result when a marker is clicked. Validate runs once at
 * initialization and again whenever the cascaded NodeGraphEditorState raises OnRevalidation. It
 * stores the result both on its own and as a one-item list passed to the popup. Dispose removes
 * the OnRevalidation subscription using the same stored delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Syncfusion.Blazor.DropDowns;
using Pelvevan.Blazor.Core;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionValidationStatusComponent : PelvevanSolutionComponentBase, IDisposable
    {

        #region private variables

        private PelvevanActionResult ActionResult;
        private List<PelvevanActionResult> ActionResultList;
        private IChangeTracker tracker;
        /// <summary>
        /// Keeps the exact delegate added to OnRevalidation, so Dispose can remove that same
        /// instance.
        /// </summary>
        private Action onRevalidationHandler;
        private bool isError = false;
        /// <summary>
        /// Drives the popup's ShowDialog. Either marker click sets it, and the popup's close
        /// callback clears it.
        /// </summary>
        private bool showPopup = false;

        #endregion

        #region Parameters

        [Parameter]
        public IAction Action { get; set; }

        #endregion

        #region Cascading Parameter

        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditorState { get; set; }

        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Markers are drawn only once a result with a non-null Errors collection exists.
            if (ActionResult != null && ActionResult.Errors != null)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "status-wrapper");
                // Stops mouseover events from this wrapper reaching parent elements.
                __builder.AddEventStopPropagationAttribute(2, "onmouseover", true);
                // The two checks are independent, so an action with both errors and warnings shows
                // two markers. Both open the same popup with the same list.
                if (ActionResult.Errors.Any(x => x.ErrorType == ErrorType.Error))
                {
                    __builder.OpenComponent<ActionConfirmationStatus>(3);
                    __builder.AddAttribute(4, "IsError", true);
                    __builder.AddAttribute(5, "OnStatusClick", EventCallback.Factory.Create(this, HandleErrors));
                    __builder.CloseComponent();
                }
                if (ActionResult.Errors.Any(x => x.ErrorType == ErrorType.Warning))
                {
                    __builder.OpenComponent<ActionConfirmationStatus>(6);
                    __builder.AddAttribute(7, "OnStatusClick", EventCallback.Factory.Create(this, HandleWarning));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
            // The popup is always part of the tree and stays hidden until showPopup is set.
            // Because IsPublish and IsSave are not passed, it displays the supplied list and
            // offers only Ok.
            __builder.OpenComponent<ActionValidationResultPopupComponent>(8);
            __builder.AddAttribute(9, "Action", Action);
            __builder.AddAttribute(10, "ShowDialog", showPopup);
            // Clearing the flag lets a later click open the popup again.
            __builder.AddAttribute(11, "OnDialogClose", EventCallback.Factory.Create(this, () => showPopup = false));
            __builder.AddAttribute(12, "ActionResults", ActionResultList);
            __builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            if (tracker != null)
            {
                tracker.Changed -= Validate;
            }
            onRevalidationHandler = Validate;
            // Editor-wide revalidation refreshes this marker; this requires the cascaded
            // NodeGraphEditorState to be present.
            NodeGraphEditorState.OnRevalidation += onRevalidationHandler;
            Validate();
        }

        #region Methods

        /// <summary>
        /// Execute validation for the action
        /// </summary>
        private void Validate()
        {
            // Calls Validate rather than ValidateAll, so only this action's own result is shown
            // and handed to the popup.
            ActionResult = Action.Validate();
            // A new list each time, so the popup receives a new reference after every
            // revalidation.
            ActionResultList = new List<PelvevanActionResult>();
            ActionResultList.Add(ActionResult);

            InvokeAsync(StateHasChanged);
        }

        void IDisposable.Dispose()
        {
            NodeGraphEditorState.OnRevalidation -= onRevalidationHandler;
        }

        /// <summary>
        /// Handle the Error click scenario
        /// </summary>
        private void HandleErrors()
        {
            showPopup = true;
            isError = true;
        }

        /// <summary>
        /// Handle the warning click scenario
        /// </summary>
        private void HandleWarning()
        {
            showPopup = true;
            isError = false;
        }

        #endregion
    }
}
