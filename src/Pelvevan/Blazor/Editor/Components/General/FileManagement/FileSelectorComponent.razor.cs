/*
 * A popup browser over the folder named by the FileSelector:RootPath setting, for picking one
 * file, several files or a folder. OnInitialized fixes root and current from the setting. Up,
 * Directories and Files move through and list current. Select builds the selection, which Apply
 * raises through OnFilesSelect before Close clears it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;

namespace Pelvevan.Blazor.Editor.Components.General.FileManagement
{
    public partial class FileSelectorComponent : PelvevanSolutionComponentBase
    {
        /// <summary>What the user picks.</summary>
        public enum FileSelectionMode
        {
            File,
            MultipleFiles,
            Directory
        }

        /// <summary>The setting holding the folder the selector browses; nothing above it is shown.</summary>
        public const string RootSettingKey = "FileSelector:RootPath";

        [Inject] public IConfiguration Configuration { get; set; }

        [Parameter] public bool ShowPopup { get; set; }
        [Parameter] public FileSelectionMode SelectionMode { get; set; }
        /// <summary>Raised with the full paths of the selected files or folder.</summary>
        [Parameter] public EventCallback<List<string>> OnFilesSelect { get; set; }
        /// <summary>A file-name filter is offered (for loading all matching files of a folder).</summary>
        [Parameter] public bool IsDirectoryFilter { get; set; }
        [Parameter] public EventCallback<string> OnDirectoryFilterChange { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }

        private string root;
        private string current;
        private string filter;
        private List<string> selected = new();

        protected override void OnInitialized()
        {
            var configured = Configuration[RootSettingKey];
            // Without an existing configured folder, root and current stay null, so listing needs
            // the setting to be present.
            if (!string.IsNullOrWhiteSpace(configured) && Directory.Exists(configured))
            {
                root = Path.GetFullPath(configured);
                current = root;
            }
        }

        private IEnumerable<string> Directories() => Directory.EnumerateDirectories(current).OrderBy(x => x);

        private IEnumerable<string> Files() => Directory.EnumerateFiles(current).OrderBy(x => x);

        private void Up()
        {
            // GetDirectoryName returns null at a drive root, and a parent outside root fails the
            // prefix test, so both fall back to root. With root C:\data and current C:\data\a, the
            // parent C:\data starts with root and is kept.
            var parent = Path.GetDirectoryName(current);
            // The selector never leaves the root folder.
            current = parent != null && parent.StartsWith(root) ? parent : root;
        }

        private void Select(string path)
        {
            // In multi-file mode a click toggles: Remove returns false for a path not yet chosen,
            // which is then added. The other modes replace the selection with the one path.
            if (SelectionMode == FileSelectionMode.MultipleFiles)
            {
                if (!selected.Remove(path))
                {
                    selected.Add(path);
                }
            }
            else
            {
                selected = new List<string> { path };
            }
        }

        private Task FilterChanged(ChangeEventArgs args)
        {
            filter = args.Value?.ToString();
            return OnDirectoryFilterChange.InvokeAsync(filter);
        }

        private async Task Apply()
        {
            // A copy is handed on because Close clears the list right after.
            await OnFilesSelect.InvokeAsync(selected.ToList());
            await Close();
        }

        private Task Close()
        {
            selected.Clear();
            return OnClose.InvokeAsync();
        }
    }
}
