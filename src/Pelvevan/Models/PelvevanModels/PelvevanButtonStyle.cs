namespace Pelvevan.Models.PelvevanModels;

/// <summary>
/// How a button of an action's dialog looks: css class, icon, text and whether the icon comes
/// first or stands alone.
/// </summary>
public class PelvevanButtonStyle
{
    public string ButtonClass { get; set; }
    public string Icon { get; set; }
    public string ButtonText { get; set; }
    public bool IconFirst { get; set; }
    public bool IconOnly { get; set; }
}
