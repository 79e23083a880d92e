/*
 * Backs the settings editor for a file upload input action: on each parameter update it clears the
 * cascaded input value, and its extension handler copies a selected extension string into the
 * upload settings.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Blazor.Core;
using Pelvevan.Blazor.Editor.Components.Actions;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    public partial class InputFileUploadSettingsComponent : PelvevanSolutionComponentBase
    {
        #region Properties
        [CascadingParameter(Name = "InputActionParameter")]
        public InputActionParameter? InputParameter { get; set; }

        [Parameter]
        public FileUploadInputSettings FileUploadSettings { get; set; }

        #endregion

        #region Component Events

        protected override void OnParametersSet()
        {
            // The value is reset to an empty string on every parameter update, discarding any
            // earlier value.
            InputParameter.InputValue = "";
        }

        private void OnExtensionselected(string Extensions)
        {
            // An empty selection leaves the previously stored extensions unchanged.
            if (Extensions.Length > 0)
            {
                FileUploadSettings.FileExtensions = Extensions;
            }
        }

        #endregion
    }
}
