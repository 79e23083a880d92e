using Pelvevan.Models.Template;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a conversion to an image.
/// </summary>
public class ConvertorImageSettings
{
    public Sizing Width { get; set; } = new();
    public Sizing Height { get; set; } = new();
    public int Quality { get; set; } = 100;
    public bool AspectRation { get; set; } = true;
    public ImageCompressPositioning ImagePositioning { get; set; }
}
