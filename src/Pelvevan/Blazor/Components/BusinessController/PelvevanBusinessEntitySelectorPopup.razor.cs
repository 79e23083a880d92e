/*
 * Looks up one entity record of ControllerName by a typed key and hands it to the caller. Load
 * fills found or sets notFound, and Select closes the popup and raises OnSbeSelection with found.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.BusinessEntities;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Components.BusinessController
{
    public partial class PelvevanBusinessEntitySelectorPopup : PelvevanSolutionComponentBase
    {
        [Inject] public IControllerService ControllerService { get; set; }

        /// <summary>The record selected so far (shown; the caller keeps it).</summary>
        [Parameter] public PelvevanBusinessEntity SelectedSbe { get; set; }
        /// <summary>The controller whose entity records are picked.</summary>
        [Parameter] public string ControllerName { get; set; }
        /// <summary>Raised with the picked record.</summary>
        [Parameter] public EventCallback<PelvevanBusinessEntity> OnSbeSelection { get; set; }

        private bool show;
        private string key;
        private PelvevanBusinessEntity found;
        private bool notFound;

        private async Task Load()
        {
            var sbe = await ControllerService.GetSbeAsync(ControllerName, key);
            // A null result and a record flagged NotFound both count as missing, so found stays
            // null and a later Select passes null.
            notFound = sbe == null || sbe.NotFound;
            found = notFound ? null : sbe;
        }

        private async Task Select()
        {
            show = false;
            await OnSbeSelection.InvokeAsync(found);
        }
    }
}
