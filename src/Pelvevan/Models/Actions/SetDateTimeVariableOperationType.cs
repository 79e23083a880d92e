namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a date-time variable.
/// </summary>
public enum SetDateTimeVariableOperationType
{
    AddSecond,
    AddMinute,
    AddHour,
    AddDay,
    AddWeek,
    AddMonth,
    AddYear,
    Date
}
