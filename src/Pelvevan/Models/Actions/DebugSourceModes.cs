namespace Pelvevan.Models.Actions;

/// <summary>
/// Where a debug run takes its input from.
/// </summary>
public enum DebugSourceModes
{
    BusinessEntity,
    Input
}
