namespace Pelvevan.Models.Actions.Graph;

/// <summary>
/// The css position of a node on the canvas, e.g. Position "absolute", Top "120px", Left "300px".
/// Also the shape the script's getElementPosition returns.
/// </summary>
public class GraphPosition
{
    public string Position { get; set; } = "absolute";
    public string Top { get; set; }
    public string Left { get; set; }
}
