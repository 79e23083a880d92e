using System;

namespace Pelvevan.Models.PelvevanModels;

/// <summary>
/// One named input of an action. Value is the text the user entered (a constant, a variable id,
/// an expression), ParameterType says how to read it, Result holds the evaluated value and the
/// typed fields hold the value when an editor works with numbers or dates.
/// </summary>
public class PelvevanParameter
{
    public string Name { get; set; }
    public string Value { get; set; }
    public PelvevanParameterType ParameterType { get; set; }
    public object Result { get; set; }
    public int? IntValue { get; set; }
    public double? DoubleValue { get; set; }
    public DateTime? DateTimeValue { get; set; }
}
