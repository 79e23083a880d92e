/*
 * Describes one conversion step: the input comes from a file or a variable, OutputType picks the
 * kind of result, and each output kind has its own settings object. Validation checks only that
 * the chosen input source is filled in.
 */
using System.Collections.Generic;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Converts a file or variable to PDF, image or Excel, or compresses/decompresses it.
/// </summary>
public class ConvertorAction : BaseAction
{
    public ConvertorAction()
    {
        DisplayName = "Convertor";
    }

    public ConvertorInputType InputType { get; set; }
    public ConvertorOutputType OutputType { get; set; }
    public ConvertorImageType ImageType { get; set; }
    public string FileName { get; set; }
    public string VariableName { get; set; }
    /// <summary>
    /// ID of the input variable.
    /// </summary>
    public string VariableId { get; set; }
    public string FileType { get; set; }
    /// <summary>
    /// All three settings objects are created non-null whatever OutputType is chosen.
    /// </summary>
    public ConvertorPdfSettings PdfSettings { get; set; } = new();
    public ConvertorImageSettings ImageSettings { get; set; } = new();
    public ConvertorZipSettings ZipSettings { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        // Each check looks only at the field of the selected input type: a Variable input with an
        // empty VariableId fails even when FileName is set, and FileName is then not checked.
        if (InputType == ConvertorInputType.Variable && string.IsNullOrWhiteSpace(VariableId))
        {
            AddError(errors, ErrorType.Error, "No input variable is selected.");
        }
        if (InputType == ConvertorInputType.File && string.IsNullOrWhiteSpace(FileName))
        {
            AddError(errors, ErrorType.Error, "No input file is given.");
        }
    }
}
