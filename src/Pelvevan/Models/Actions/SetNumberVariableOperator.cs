using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a number variable with its operands.
/// </summary>
public class SetNumberVariableOperator
{
    public SetNumberVariableOperationsTypes OperatorType { get; set; }
    public List<PelvevanParameter> AdditionalInputs { get; set; } = new();
}
