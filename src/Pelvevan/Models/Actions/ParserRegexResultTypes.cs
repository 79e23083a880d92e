namespace Pelvevan.Models.Actions;

/// <summary>
/// What a regex parse parameter returns.
/// </summary>
public enum ParserRegexResultTypes
{
    IsMatch,
    Match,
    Matches,
    Count
}
