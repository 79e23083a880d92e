using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Pelvevan.BusinessEntities;
using Pelvevan.Core;
using Blazored.Toast.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.ToastActions
{
    /// <summary>
    /// Manages the processing of <see cref="ToastEditComponent"/>.
    /// </summary>
    public partial class ToastEditComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Expected to be non-null; SetToasStyle and the markup dereference it without a check.
        /// </summary>
        [Parameter]
        /// <summary>
        /// Gets or sets the toast action.
        /// </summary>
        public ToastAction ToastAction { get; set; }

        [CascadingParameter(Name = "BusinessEntity")]
        /// <summary>
        /// Gets or sets the cascading business entity edits.
        /// </summary>
        public BusinessEntityEditModel BSE { get; set; }

        [Inject]
        /// <summary>
        /// Gets or sets the instance of the edit service. 
        /// </summary>
        private IActionEditService actionEditService { get; set; }

        [Inject]
        /// <summary>
        /// Gets or sets the toast service
        /// </summary>
        private IToastService toastService { get; set; }

        /// <summary>
        /// Method executes on component load.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (ToastAction != null)
            {
                // The markup shows the Message editor with no remove button, so once parameters
                // are set the message is always present; CreateToast reads Message.Value without a
                // null check.
                ToastAction.Message ??= new PelvevanParameter();
            }
        }

        /// <summary>
        /// Sets the type of the toast message.
        /// </summary>
        /// <param name="style"></param>
        private void SetToasStyle(string style)
        {
            // Matching is case-insensitive, so the dropdown's "Success" maps here; any other
            // string, including the one from a cleared selection, leaves ToastType unchanged, and
            // a null style throws on ToLower.
            switch (style.ToLower())
            {
                case "success": ToastAction.ToastType = INotification.NotificationType.Success; break;
                case "error": ToastAction.ToastType = INotification.NotificationType.Error; break;
                case "warning": ToastAction.ToastType = INotification.NotificationType.Warning; break;
                case "info": ToastAction.ToastType = INotification.NotificationType.Info; break;
            }
        }

        /// <summary>
        /// Generates a toast using passed in message.
        /// </summary>
        private void CreateToast()
        {
            // A ToastType outside these four values shows no toast.
            switch (ToastAction.ToastType)
            {
                case INotification.NotificationType.Success: toastService.ShowSuccess(ToastAction.Message.Value); break;
                case INotification.NotificationType.Warning: toastService.ShowWarning(ToastAction.Message.Value); break;
                case INotification.NotificationType.Error: toastService.ShowError(ToastAction.Message.Value); break;
                case INotification.NotificationType.Info: toastService.ShowInfo(ToastAction.Message.Value); break;
            }
        }

        #region NavigationHandlers

        /// <summary>
        /// Indicator whether navigation is being edited.
        /// </summary>
        private bool isNavigation = false;

        /// <summary>
        /// Indicates that the navigation box has been updated.
        /// </summary>
        private void NavigationValidSubmit()
        {
            // StateHasChanged is called explicitly so the navigation editor closes even when the
            // submit does not come through a Blazor event that re-renders on its own.
            isNavigation = false;
            StateHasChanged();
        }

        /// <summary>
        /// Method to open navigation edit.
        /// </summary>
        private void EditNaviation()
        {
            // Starts the navigation text as empty rather than null before the editor opens.
            ToastAction.Navigation ??= string.Empty;
            isNavigation = true;
        }

        #endregion
    }
}
