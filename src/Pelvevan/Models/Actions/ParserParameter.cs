using System.Collections.ObjectModel;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// One result of a DataParserAction: its name, the expression (Value) and how to read the result for the input type.
/// </summary>
public class ParserParameter
{
    public string Name { get; set; }
    public string Value { get; set; }
    public ActionDataTypes FileCastType { get; set; }
    public ParserJsonResultType JsonResultTypes { get; set; }
    public ParserRegexResultTypes RegexResultTypes { get; set; }
    public ParserXmlResultTypes XmlResultTypes { get; set; }
    public ParserDataTableResultTypes DataTableResultTypes { get; set; }
    public ParserDataTableDataRowResults DataTableDataRowResults { get; set; }
    public ParserDataTableOperationResults DataTableOperationResults { get; set; }
    public int IndexOf { get; set; }
    public string CalculationColumn { get; set; }
    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();
}
