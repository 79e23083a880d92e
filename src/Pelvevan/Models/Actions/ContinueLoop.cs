namespace Pelvevan.Models.Actions;

/// <summary>
/// Goes on with the next item of the loop LoopTarget (its ActionId).
/// </summary>
public class ContinueLoop : LoopTargetAction
{
    public ContinueLoop()
    {
        DisplayName = "Continue Loop";
    }
}
