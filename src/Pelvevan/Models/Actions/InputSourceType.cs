namespace Pelvevan.Models.Actions;

/// <summary>
/// Where the options of a choice input come from.
/// </summary>
public enum InputSourceType
{
    Custom,
    IncomingVariable
}
