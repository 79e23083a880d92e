/*
 * A popup of Font Awesome icon classes from a fixed list. Picking one hides the popup and raises
 * IconPicked with the full class string, such as "fas fa-check".
 */
using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.General.IconPicker
{
    public partial class IconPicker : PelvevanSolutionComponentBase
    {
        /// <summary>Raised with the CSS class of the picked icon.</summary>
        [Parameter] public EventCallback<string> IconPicked { get; set; }

        private bool show;
        private string search;

        /// <summary>
        /// Each entry is a complete class string, style prefix and icon name, so it can go straight
        /// into a class attribute.
        /// </summary>
        private static readonly string[] Icons =
        {
            "fas fa-check", "fas fa-times", "fas fa-plus", "fas fa-minus", "fas fa-trash", "fas fa-edit", "fas fa-save",
            "fas fa-search", "fas fa-home", "fas fa-user", "fas fa-users", "fas fa-cog", "fas fa-envelope", "fas fa-phone",
            "fas fa-calendar", "fas fa-clock", "fas fa-file", "fas fa-folder", "fas fa-download", "fas fa-upload",
            "fas fa-print", "fas fa-info-circle", "fas fa-exclamation-triangle", "fas fa-question-circle", "fas fa-star",
            "fas fa-heart", "fas fa-lock", "fas fa-unlock", "fas fa-arrow-left", "fas fa-arrow-right", "fas fa-arrow-up",
            "fas fa-arrow-down", "fas fa-sync", "fas fa-play", "fas fa-pause", "fas fa-stop", "fas fa-link", "fas fa-image",
            "fas fa-chart-bar", "fas fa-list", "fas fa-table", "fas fa-shopping-cart", "fas fa-paper-plane", "fas fa-bell"
        };

        private async Task Pick(string icon)
        {
            // show is cleared first, so the popup's state is already closed when the caller's
            // handler runs and re-renders.
            show = false;
            await IconPicked.InvokeAsync(icon);
        }
    }
}
