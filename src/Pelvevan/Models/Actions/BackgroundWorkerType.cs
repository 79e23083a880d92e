namespace Pelvevan.Models.Actions;

/// <summary>
/// How a BackgroundAction is started.
/// </summary>
public enum BackgroundWorkerType
{
    Scheduled,
    Recurrent
}
