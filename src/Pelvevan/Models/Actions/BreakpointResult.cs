namespace Pelvevan.Models.Actions;

/// <summary>
/// How a paused debug run goes on.
/// </summary>
public enum BreakpointResult
{
    Continue,
    StepInto,
    StepOut,
    ToNextStep,
    MoveToNextAction,
    Cancel
}
