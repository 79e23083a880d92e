using System.Collections.Generic;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// An operation on a text variable with its extra inputs (e.g. the text to replace and its replacement).
/// </summary>
public class SetTextVariableOperator
{
    public SetTextVariableOperationsTypes OperatorType { get; set; }
    public List<PelvevanParameter> AdditionalInputs { get; set; } = new();
}
