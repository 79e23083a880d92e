namespace Pelvevan.Models.Actions;

/// <summary>
/// What a data-table parse parameter returns.
/// </summary>
public enum ParserDataTableResultTypes
{
    DataRow,
    Operation
}
