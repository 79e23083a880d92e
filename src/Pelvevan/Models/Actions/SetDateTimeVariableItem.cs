using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Sets a date-time variable from a variable, a value or now, then applies the operators in order.
/// </summary>
public class SetDateTimeVariableItem : ISetVariableItem
{
    public bool IsUpdate { get; set; }
    /// <summary>
    /// ID of the variable set.
    /// </summary>
    public string TargetVariable { get; set; }
    public PelvevanParameter Input { get; set; } = new();
    public SetDateTimeInputType InputType { get; set; }
    public List<SetDateTimeVariableOperator> Operators { get; set; } = new();
}
