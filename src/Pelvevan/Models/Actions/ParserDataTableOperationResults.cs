namespace Pelvevan.Models.Actions;

/// <summary>
/// The aggregate a data-table operation returns.
/// </summary>
public enum ParserDataTableOperationResults
{
    Count,
    Sum,
    Average,
    Min,
    Max
}
