using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.FileManagement;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.SaveActions;

public partial class SaveFileActionEditComponent
{
    [Inject] private IActionEditService actionEditService { get; set; }
    [Parameter] public SaveFileAction SaveAction { get; set; }
    
    bool showFileSelector = false;

    /// <summary>
    /// Runs each time parameters are supplied and fills any missing FileName, Path or FileData with
    /// an empty parameter, so later handlers such as SaveFolderSelected can assign Value and Name
    /// without null checks; SaveAction itself must already be set.
    /// </summary>
    protected override void OnParametersSet()
    {
        SaveAction.FileName ??= new PelvevanParameter();
        SaveAction.Path ??= new PelvevanParameter();
        SaveAction.FileData ??= new PelvevanParameter();
    }

    void SaveFolderSelected(List<string> folderPath)
    {
        // A null or empty selection leaves the current Path untouched.
        if (folderPath != null && folderPath.Count > 0)
        {
            SaveAction.Path.Value = folderPath.First();
            // Only the first selected entry is used. Splitting on the directory separator means a
            // path like "/data/out" yields the display name "out".
            var paths = folderPath.First().Split(Path.DirectorySeparatorChar);
            SaveAction.Path.Name = paths[paths.Length - 1];
        }
    }

    /// <summary>
    /// Overwrite and increment are kept mutually exclusive: enabling one clears the other, while
    /// disabling one leaves the other as it was.
    /// </summary>
    void SetCanOverwrite(bool enabled)
    {
        SaveAction.CanOverwrite = enabled;
        if (enabled)
        {
            SaveAction.CanIncrementIfExist = false;
        }
    }

    void SetCanIncrementIfExist(bool enabled)
    {
        // Mirrors SetCanOverwrite, so at most one of the two flags is true after either setter
        // runs.
        SaveAction.CanIncrementIfExist = enabled;
        if (enabled)
        {
            SaveAction.CanOverwrite = false;
        }
    }
}
