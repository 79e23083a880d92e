namespace Pelvevan.Models.Actions;

/// <summary>
/// What a JSON parse parameter returns.
/// </summary>
public enum ParserJsonResultType
{
    Value,
    Object,
    Array,
    Count
}
