using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Leaves the loop LoopTarget (its ActionId).
/// </summary>
public class BreakLoop : BaseAction, ILoopDependable, IEndingAction
{
    public BreakLoop()
    {
        DisplayName = "Break Loop";
    }

    public string LoopTarget { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        if (string.IsNullOrWhiteSpace(LoopTarget))
        {
            AddError(errors, ErrorType.Error, "No target loop is selected.");
            return;
        }
        var loops = new List<LoopAction>();
        GetLoopsInChain(ref loops);
        if (!loops.Any(l => l.ActionId == LoopTarget))
        {
            AddError(errors, ErrorType.Error, "The target loop does not contain this action.");
        }
    }
}
