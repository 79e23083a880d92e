using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a number input; Min/Max are constants or, with UseDynamicMin/Max, variables.
/// </summary>
public class InputNumericSettings : InputParameterSettings
{
    public bool UseDynamicMin { get; set; }
    public bool UseDynamicMax { get; set; }
    public PelvevanParameter Min { get; set; } = new();
    public PelvevanParameter Max { get; set; } = new();
    public int DecimalPlace { get; set; }
    public double IncrementNumber { get; set; } = 1;
}
