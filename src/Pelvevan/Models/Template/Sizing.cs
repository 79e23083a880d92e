namespace Pelvevan.Models.Template;

/// <summary>
/// A size: a number and its unit (e.g. "px", "%", "mm").
/// </summary>
public class Sizing
{
    public double Value { get; set; }
    public string SizeType { get; set; } = "px";
}
