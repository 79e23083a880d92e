namespace Pelvevan.Models.PelvevanModels;

/// <summary>
/// Where the value of a <see cref="PelvevanParameter"/> comes from: a constant (Value, Integer,
/// ObjectValue), a variable, a parameter, embedded code, a WCF property, or a value worked out
/// at run time (ValueAtCode).
/// </summary>
public enum PelvevanParameterType
{
    Value,
    Variable,
    Integer,
    ObjectValue,
    Parameter,
    EmbeddedCode,
    WcfProperty,
    ValueAtCode
}
