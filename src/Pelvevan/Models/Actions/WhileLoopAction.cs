using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Pelvevan.Core;
using Pelvevan.Models.EditModel.CopyAction;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Repeats the steps behind Action while the conditions hold, then goes on with SecondAction.
/// </summary>
public class WhileLoopAction : BaseAction, IDoubleExitAction, IActionOrConstraints
{
    public WhileLoopAction()
    {
        DisplayName = "While Loop";
    }

    public ObservableCollection<ConstraintsEditModel> OrConstraint { get; set; } = new();

    private IAction secondAction;

    public IAction SecondAction
    {
        get => secondAction;
        set => SetExit(ref secondAction, value);
    }

    [JsonIgnore]
    public string FirstActionLabel => "Loop";
    [JsonIgnore]
    public string SecondActionLabel => "Done";

    protected override bool PassesIndexVariablesTo(int exit) => exit == 0;

    protected override void ValidateAction(List<Error> errors)
    {
        if (OrConstraint == null || OrConstraint.Count == 0 || OrConstraint.All(g => g.Constraint == null || g.Constraint.Count == 0))
        {
            AddError(errors, ErrorType.Error, "No condition is set.");
        }
        else if (OrConstraint.Any(g => g.Constraint != null && g.Constraint.Any(c => string.IsNullOrWhiteSpace(c.PropertyName) && IsEmpty(c.PropertyParameter))))
        {
            AddError(errors, ErrorType.Error, "A condition has no left side.");
        }
    }
}
