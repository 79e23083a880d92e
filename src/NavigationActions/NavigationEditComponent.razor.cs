/*
 * Partial component code for a navigation action that tracks an editing flag: EditNaviation sets
 * it, and NavigationValidSubmit clears it and asks for a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.NavigationActions
{
    public partial class NavigationEditComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public NavigationAction NavigationAction { get; set; }

        /// <summary>
        /// Starts false, so the component begins outside editing until EditNaviation runs.
        /// </summary>
        bool isNavigation = false;

        void NavigationValidSubmit()
        {
            isNavigation = false;

            // Queues a re-render so the cleared flag takes effect in the rendered output.
            StateHasChanged();
        }

        void EditNaviation()
        {
            isNavigation = true;
        }

        [Inject]
        private IActionEditService actionEditService { get; set; }
    }

    
}
