namespace Pelvevan.Models.Actions;

/// <summary>
/// The unit of a recurrent background action's interval.
/// </summary>
public enum BackgroundWorkerRecurrentTypes
{
    Minutes,
    Hours,
    Days,
    Weeks,
    Months,
    Years
}
