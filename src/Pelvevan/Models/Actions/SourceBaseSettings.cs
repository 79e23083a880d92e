using System.Collections.Generic;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a choice input: options typed in (OptionsList, value to text) or taken from an incoming variable (TargetVariable, its ID).
/// </summary>
public class SourceBaseSettings : InputParameterSettings
{
    public bool IsMultiSelect { get; set; }
    public bool EnableVirtualization { get; set; }
    public bool AllowFilering { get; set; }
    public bool AllowCustomValue { get; set; }
    public InputSourceType SourceType { get; set; }
    public string TargetVariable { get; set; }
    public ActionVariableTypes IncomingVariableType { get; set; }
    public string DataTableIdColumn { get; set; }
    public string DataTableTextColumn { get; set; }
    public Dictionary<string, string> OptionsList { get; set; } = new();
}
