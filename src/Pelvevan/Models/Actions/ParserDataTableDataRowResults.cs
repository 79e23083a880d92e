namespace Pelvevan.Models.Actions;

/// <summary>
/// The row a data-table row result returns.
/// </summary>
public enum ParserDataTableDataRowResults
{
    IndexOf,
    First,
    Last
}
