/*
 * Gives the two-exit condition actions their shared OR groups of conditions and second exit, and
 * validates those conditions; subclasses supply only the two exit labels.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An action with OR groups of conditions and two exits (If, While Loop).
/// </summary>
public abstract class ConditionsAction : BaseAction, IDoubleExitAction, IActionOrConstraints
{
    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();

    private IAction secondAction;

    public IAction SecondAction
    {
        get => secondAction;
        set => SetExit(ref secondAction, value);
    }

    public abstract string FirstActionLabel { get; }
    public abstract string SecondActionLabel { get; }

    protected override void ValidateAction(List<Error> errors)
    {
        // Groups that exist but all hold null or zero constraints count as no condition at all, so
        // a single empty group still produces this error.
        if (OrConstraint == null || OrConstraint.Count == 0 || OrConstraint.All(g => g.Constraint == null || g.Constraint.Count == 0))
        {
            AddError(errors, ErrorType.Error, "No condition is set.");
        }
        else if (OrConstraint.Any(g => g.Constraint != null && g.Constraint.Any(c => string.IsNullOrWhiteSpace(c.PropertyName) && IsEmpty(c.PropertyParameter))))
        {
            // Only a constraint missing both its property name and its parameter is flagged;
            // either one alone counts as a left side.
            AddError(errors, ErrorType.Error, "A condition has no left side.");
        }
    }
}
