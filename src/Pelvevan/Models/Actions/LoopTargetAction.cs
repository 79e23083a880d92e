using System.Collections.Generic;
using System.Linq;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An ending action that works on the enclosing loop LoopTarget (its ActionId): Break Loop,
/// Continue Loop.
/// </summary>
public abstract class LoopTargetAction : BaseAction, ILoopDependable, IEndingAction
{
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
