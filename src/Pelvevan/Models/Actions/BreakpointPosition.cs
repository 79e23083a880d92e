namespace Pelvevan.Models.Actions;

/// <summary>
/// Where the debugger stops at an action.
/// </summary>
public enum BreakpointPosition
{
    PreAction,
    PreSetup,
    PostSetup,
    PostAction
}
