/*
 * Backs the settings editor for a date input action: each time parameters are set it fills in
 * missing Min and Max bounds and seeds the cascaded input parameter with the current local time.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Pelvevan.Blazor.Core;
using Pelvevan.Blazor.Editor.Components.Actions;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    public partial class InputDateTimeSettingsComponent : PelvevanSolutionComponentBase
    {
        #region Properties
        [Parameter]
        public DateInputSettings DateInputSettings { get; set; }

        [CascadingParameter(Name = "InputActionParameter")]
        public InputActionParameter? InputParameter { get; set; }

        #endregion

        #region Component Events

        protected override void OnParametersSet()
        {
            // The ??= operator keeps bounds that are already configured and creates only the
            // missing ones.
            DateInputSettings.Max ??= new PelvevanParameter();
            DateInputSettings.Min ??= new PelvevanParameter();
            // This reruns on every parameter update, so any earlier input value is replaced by the
            // current time.
            InputParameter.InputValue = DateTime.Now;
        }

        #endregion
    }
}
