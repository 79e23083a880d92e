/*
 * Defines a file-saving step with file name, path and data parameters, plus flags for overwriting
 * and for incrementing the name when the file exists.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Saves file data under a name in a path.
/// </summary>
public class SaveFileAction : BaseAction
{
    public SaveFileAction()
    {
        DisplayName = "Save File";
    }

    public PelvevanParameter FileName { get; set; } = new();
    public PelvevanParameter Path { get; set; } = new();
    public PelvevanParameter FileData { get; set; } = new();
    public bool CanOverwrite { get; set; }
    public bool CanIncrementIfExist { get; set; }

    /// <summary>
    /// Each missing parameter adds its own error, so all three can be reported at once. The
    /// overwrite and increment flags are not checked, even when both are set.
    /// </summary>
    protected override void ValidateAction(List<Error> errors)
    {
        if (IsEmpty(FileData))
        {
            AddError(errors, ErrorType.Error, "No file data is given.");
        }

        if (IsEmpty(FileName))
        {
            AddError(errors, ErrorType.Error, "No file name is given.");
        }

        if (IsEmpty(Path))
        {
            AddError(errors, ErrorType.Error, "No path is given.");
        }
    }
}
