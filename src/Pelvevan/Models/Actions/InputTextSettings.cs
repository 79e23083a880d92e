/*
 * Holds the options of a text-like input: a length limit, a mask format, the rich-text toolbar
 * entries and a list of expression validations.
 */
using System.Collections.Generic;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a text-like input.
/// </summary>
public class InputTextSettings : InputParameterSettings
{
    public int MaxLength { get; set; }
    public string MaskedFormat { get; set; }
    public List<string> RichtextEditorToolbar { get; set; } = new();
    public List<ExpressionValidation> ExpressionValidations { get; set; } = new();
}
