namespace Pelvevan.Services.ActionFlow;

/// <summary>
/// The flow specification of an action graph.
/// </summary>
public class ActionFlowSpecification
{
    public string CanonicalYaml { get; set; }
}
