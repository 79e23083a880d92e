namespace Pelvevan.Models.Actions;

/// <summary>
/// Where a date-time set-variable item takes its start value.
/// </summary>
public enum SetDateTimeInputType
{
    Variable,
    Manual,
    Now
}
