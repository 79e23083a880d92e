using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Navigations;

namespace Pelvevan.Blazor.Editor.Components.Actions.ToastActions
{
    /// <summary>
    /// Manages the processing <see cref="ToastTypeDropdownComponent"/>.
    /// </summary>
    public partial class ToastTypeDropdownComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Event callback after style selected.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnValueSelect { get; set; }

        /// <summary>
        /// Gets or sets the SyncFusion dropdown
        /// </summary>
        private SfDropDownButton sfDrop;

        /// <summary>
        /// Gets or sets the type of message (failure, Success, ect.) 
        /// </summary>
        private string? toastTypeSelect;

        /// <summary>
        /// Runs after the Syncfusion binding has updated toastTypeSelect, so the parent receives
        /// the newly chosen Color text.
        /// </summary>
        void ValueChange()
        {
            OnValueSelect.InvokeAsync(toastTypeSelect);
        }

        /// <summary>
        /// Color serves as both the shown text and the bound value; these four strings must stay
        /// matched to the cases in ToastEditComponent.SetToasStyle. The item template maps "Error"
        /// to the "danger" button style.
        /// </summary>
        private List<ToastStyle> ToastTypeList = new List<ToastStyle>
        {
            new ToastStyle{Color = "Success"},
            new ToastStyle{Color = "Error"},
            new ToastStyle{Color = "Warning"},
            new ToastStyle{Color = "Info"}
        };

        #region Model

        public class ToastStyle
        {
            public string Color { get; set; }
        }

        #endregion
    }
}
