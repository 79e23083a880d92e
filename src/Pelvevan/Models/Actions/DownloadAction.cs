/*
 * Describes a user-facing download of FileData under FileName. Missing data is an error, but a
 * missing file name only raises a warning, so the step can still pass validation without one.
 */
using System.Collections.Generic;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Lets the user download file data under a file name.
/// </summary>
public class DownloadAction : BaseAction, IUserInteractive
{
    public DownloadAction()
    {
        DisplayName = "Download";
    }

    public PelvevanParameter FileName { get; set; } = new();
    public PelvevanParameter FileData { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (IsEmpty(FileData))
        {
            AddError(errors, ErrorType.Error, "No file data is given.");
        }

        if (IsEmpty(FileName))
        {
            AddError(errors, ErrorType.Warning, "No file name is given.");
        }
    }
}
