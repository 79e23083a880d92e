namespace Pelvevan.Models.Dashboard.Grid;

/// <summary>
/// A user dashboard (grid layout); it shows as its LayoutName.
/// </summary>
public class GridLayoutModel
{
    public string Id { get; set; }
    public string LayoutName { get; set; }

    public override string ToString() => LayoutName ?? string.Empty;
}
