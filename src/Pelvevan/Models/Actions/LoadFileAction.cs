/*
 * Describes a file-loading step: what kind of thing to load, a directory filter, the source path
 * and the file list. Validation requires only that Path is filled.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Loads one file, several files or a directory listing from a path.
/// </summary>
public class LoadFileAction : BaseAction
{
    public LoadFileAction()
    {
        DisplayName = "Load File";
    }

    public LoadingFileTypes LoadingFileType { get; set; }
    public string DirectoryFileFilter { get; set; }
    public PelvevanParameter Path { get; set; } = new();
    public PelvevanParameters Files { get; set; } = new();
    public string FileType { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        // Only Path is checked. Files, FileType and DirectoryFileFilter may stay empty without any
        // error or warning.
        if (IsEmpty(Path))
        {
            AddError(errors, ErrorType.Error, "No path is given.");
        }
    }
}
