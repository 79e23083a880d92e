using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class FileExtensionSelectorComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The common file extensions are offered.</summary>
        [Parameter] public bool IsBaseExtensions { get; set; }
        /// <summary>The extensions selected so far, comma separated.</summary>
        [Parameter] public string SelectedExtension { get; set; }
        /// <summary>Called with the chosen extensions, comma separated, on Apply.</summary>
        [Parameter] public Action<string> OnExtensionselectApply { get; set; }

        private static readonly string[] BaseExtensions =
        {
            ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".csv", ".xml", ".json",
            ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".svg", ".zip", ".rar", ".mp3", ".mp4"
        };

        private bool show;
        private List<string> selected = new();

        // The offered list holds the common extensions (when asked for) and the ones already selected.
        private IEnumerable<string> Extensions => (IsBaseExtensions ? BaseExtensions : Array.Empty<string>()).Union(selected);

        private void Open()
        {
            selected = (SelectedExtension ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            show = !show;
        }

        private void Toggle(string extension, bool isChecked)
        {
            selected.Remove(extension);
            if (isChecked)
            {
                selected.Add(extension);
            }
        }

        private void Apply()
        {
            show = false;
            OnExtensionselectApply?.Invoke(string.Join(",", selected));
        }
    }
}
