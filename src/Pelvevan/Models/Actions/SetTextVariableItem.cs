using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sets a text variable from Input, then applies the operators in order.
/// </summary>
public class SetTextVariableItem : ISetVariableItem
{
    public bool IsUpdate { get; set; }
    /// <summary>
    /// ID of the variable set.
    /// </summary>
    public string TargetVariable { get; set; }
    public PelvevanParameter Input { get; set; } = new();
    public List<SetTextVariableOperator> Operators { get; set; } = new();
}
