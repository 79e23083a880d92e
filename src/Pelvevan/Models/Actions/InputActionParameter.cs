using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// One input control of an InputAction: its kind, label, settings and the value entered.
/// </summary>
public class InputActionParameter
{
    public string Id { get; set; } = System.Guid.NewGuid().ToString();
    public string Name { get; set; }
    public string Class { get; set; }
    public PelvevanParameter Label { get; set; } = new();
    public PelvevanParameter PlaceHolder { get; set; } = new();
    public PelvevanParameter PredefinedValue { get; set; } = new();
    public InputActionTypes InputType { get; set; }
    public bool IsRequired { get; set; }
    public bool ReadOnly { get; set; }
    public bool IsRange { get; set; }
    public InputParameterSettings InputSettings { get; set; }
    /// <summary>
    /// The value entered (text, number, date, selected options, files).
    /// </summary>
    public object InputValue { get; set; }
    public string StringValue { get; set; }
    public int IntValue { get; set; }
}
