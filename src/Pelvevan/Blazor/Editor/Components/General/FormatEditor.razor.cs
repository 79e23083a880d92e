/*
 * Edits a format mask in a popup. Open copies Format into a working copy and shows or hides the
 * popup. Edits go to the copy, and Apply closes the popup and raises OnValueChange with it.
 */
using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class FormatEditor : PelvevanSolutionComponentBase
    {
        /// <summary>The type of the formatted value; the callers edit a text mask ("").</summary>
        [Parameter] public string DataType { get; set; }
        /// <summary>The current format (mask).</summary>
        [Parameter] public string Format { get; set; }
        /// <summary>Raised with the new format on Apply.</summary>
        [Parameter] public EventCallback<string> OnValueChange { get; set; }

        private bool show;
        /// <summary>
        /// The caller's Format only changes through OnValueChange, so closing without Apply leaves
        /// it as it was.
        /// </summary>
        private string format;

        private static readonly Dictionary<string, string> Elements = new()
        {
            { "0", "Digit required" }, { "9", "Digit or space, optional" }, { "#", "Digit, space, + or -, optional" },
            { "L", "Letter required" }, { "?", "Letter or space, optional" }, { "&", "Any character required" },
            { "C", "Any character, optional" }, { "A", "Letter or digit required" }, { "a", "Letter, digit or space, optional" }
        };

        private void Open()
        {
            format = Format;
            // Open toggles, so calling it while the popup is shown hides it. Each call re-copies
            // Format and drops any edits that were not applied.
            show = !show;
        }

        private async Task Apply()
        {
            show = false;
            await OnValueChange.InvokeAsync(format);
        }
    }
}
