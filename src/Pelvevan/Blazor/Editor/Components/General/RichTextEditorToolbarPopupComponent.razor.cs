/*
 * Lets the user pick toolbar command names in a popup: Open copies the caller's selection into a
 * private list and shows or hides the popup, Toggle edits that copy, and Apply closes the popup
 * and passes a copy of the list to OnSelectedToolsApply.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.RichTextEditor;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class RichTextEditorToolbarPopupComponent : PelvevanSolutionComponentBase
    {
        [Parameter] public string CssClass { get; set; }
        /// <summary>The names of the toolbar commands selected so far.</summary>
        [Parameter] public List<string> SelectedTools { get; set; }
        /// <summary>The rich-text editor's toolbar commands are offered.</summary>
        [Parameter] public bool IsBaseRichText { get; set; }
        /// <summary>Raised with the names of the chosen commands on Apply.</summary>
        [Parameter] public EventCallback<List<string>> OnSelectedToolsApply { get; set; }

        private bool show;
        private List<string> selected = new();

        /// <summary>
        /// Union keeps chosen names that are not ToolbarCommand names, and drops duplicates.
        /// </summary>
        private IEnumerable<string> Tools => (IsBaseRichText ? Enum.GetNames(typeof(ToolbarCommand)) : Array.Empty<string>()).Union(selected);

        private void Open()
        {
            // Works on a copy, so toggling before Apply leaves the caller's SelectedTools
            // unchanged; null starts with none selected.
            selected = SelectedTools?.ToList() ?? new();
            show = !show;
        }

        private void Toggle(string tool, bool isChecked)
        {
            // Removing first means a checked tool is never listed twice; a re-checked tool moves
            // to the end.
            selected.Remove(tool);
            if (isChecked)
            {
                selected.Add(tool);
            }
        }

        private async Task Apply()
        {
            show = false;
            // Passes a copy, so later toggles cannot change the list the caller received.
            await OnSelectedToolsApply.InvokeAsync(selected.ToList());
        }
    }
}
