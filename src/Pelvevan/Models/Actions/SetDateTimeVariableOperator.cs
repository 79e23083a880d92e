using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a date-time variable with its operands.
/// </summary>
public class SetDateTimeVariableOperator
{
    public SetDateTimeVariableOperationType OperatorType { get; set; }
    public List<PelvevanParameter> AdditionalInputs { get; set; } = new();
}
