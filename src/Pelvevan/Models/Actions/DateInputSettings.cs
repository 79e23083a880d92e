using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a date input; Min/Max are constants or, with the dynamic flags, variables.
/// </summary>
public class DateInputSettings : InputParameterSettings
{
    public bool UseDynamicMinimumDate { get; set; }
    public bool UseDynamicMaximumDate { get; set; }
    public PelvevanParameter Min { get; set; } = new();
    public PelvevanParameter Max { get; set; } = new();
}
