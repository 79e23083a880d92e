namespace Pelvevan.Models.Actions;

/// <summary>
/// Leaves the loop LoopTarget (its ActionId).
/// </summary>
public class BreakLoop : LoopTargetAction
{
    public BreakLoop()
    {
        DisplayName = "Break Loop";
    }
}
