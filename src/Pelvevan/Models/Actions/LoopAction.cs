using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Runs the steps behind Action once per item of the list variable LoopTarget (its ID), with the item as index variable; then goes on with SecondAction.
/// </summary>
public class LoopAction : BaseAction, IDoubleExitAction
{
    public LoopAction()
    {
        DisplayName = "Loop";
    }

    /// <summary>
    /// ID of the list variable the loop iterates.
    /// </summary>
    public string LoopTarget { get; set; }
    public string BusinessEntity { get; set; }
    public LoopTypes LoopType { get; set; }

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
        if (string.IsNullOrWhiteSpace(LoopTarget))
        {
            AddError(errors, ErrorType.Error, "No list to loop over is selected.");
        }
        else if (!GetAllIncomingVariables().Any(v => v.ID == LoopTarget))
        {
            AddError(errors, ErrorType.Error, "The list the loop iterates does not reach this action.");
        }
        if (Action == null)
        {
            AddError(errors, ErrorType.Warning, "The loop has no steps.");
        }
    }
}
