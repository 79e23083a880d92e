using Newtonsoft.Json;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Repeats the steps behind Action while the conditions hold, then goes on with SecondAction.
/// </summary>
public class WhileLoopAction : ConditionsAction
{
    public WhileLoopAction()
    {
        DisplayName = "While Loop";
    }

    [JsonIgnore]
    public override string FirstActionLabel => "Loop";
    [JsonIgnore]
    public override string SecondActionLabel => "Done";

    protected override bool PassesIndexVariablesTo(int exit) => exit == 0;
}
