using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Goes on with the next item of the loop LoopTarget (its ActionId).
/// </summary>
public class ContinueLoop : BaseAction, ILoopDependable, IEndingAction
{
    public ContinueLoop()
    {
        DisplayName = "Continue Loop";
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
