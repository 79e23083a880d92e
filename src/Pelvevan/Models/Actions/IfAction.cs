using Newtonsoft.Json;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Goes on with Action when one OR group of conditions holds, else with SecondAction.
/// </summary>
public class IfAction : ConditionsAction
{
    public IfAction()
    {
        DisplayName = "If";
    }

    [JsonIgnore]
    public override string FirstActionLabel => "True";
    [JsonIgnore]
    public override string SecondActionLabel => "False";
}
