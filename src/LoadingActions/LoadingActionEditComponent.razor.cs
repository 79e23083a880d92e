using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.BusinessControllers;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using System.Text.Json;

namespace Pelvevan.Blazor.Editor.Components.Actions.LoadingActions
{
    public partial class LoadingActionEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public LoadingAction LoadingAction { get; set; }

        /// <summary>
        /// Gives LoadingText an empty PelvevanParameter on each parameter set, so the parameter row
        /// in the markup always has an instance to bind to.
        /// </summary>
        protected override void OnParametersSet()
        {

            if (LoadingAction.LoadingText == null)
            {
                LoadingAction.LoadingText = new PelvevanParameter();

            }
        }
    }
}
