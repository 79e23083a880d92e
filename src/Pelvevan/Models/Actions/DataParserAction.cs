using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Parses JSON, XML, text (regex) or a data table, or casts a file, into variables.
/// </summary>
public class DataParserAction : BaseAction
{
    public DataParserAction()
    {
        DisplayName = "Data Parser";
    }

    public DataParserInputTypes InputType { get; set; }
    /// <summary>
    /// The input: the ID of the variable to parse.
    /// </summary>
    public PelvevanParameter InputParameter { get; set; } = new();
    public List<ParserParameter> ParseParameters { get; set; } = new();

    protected override void ValidateAction(List<Error> errors)
    {
        if (IsEmpty(InputParameter))
        {
            AddError(errors, ErrorType.Error, "No input to parse is selected.");
        }

        if (ParseParameters != null && ParseParameters.Any(p => string.IsNullOrWhiteSpace(p.Name)))
        {
            AddError(errors, ErrorType.Error, "A parse result has no name.");
        }
    }
}
