namespace Pelvevan.Models.Actions;

/// <summary>
/// How a variable leaves the action that declares it: to the next action, cascaded down the chain, or as the index item of a loop.
/// </summary>
public enum ActionVariableAccessType
{
    Outgoing,
    OutgoingCascaded,
    IndexItem
}
