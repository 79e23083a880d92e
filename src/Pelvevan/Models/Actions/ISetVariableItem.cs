using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// One assignment of a SetVariableAction: TargetVariable (a variable ID) gets Input, updated
/// in place when IsUpdate, else created.
/// </summary>
public interface ISetVariableItem
{
    bool IsUpdate { get; set; }
    string TargetVariable { get; set; }
    PelvevanParameter Input { get; set; }
}
