namespace Pelvevan.Models.Actions;

/// <summary>
/// Image format of an image conversion.
/// </summary>
public enum ConvertorImageType
{
    Png,
    Jpeg,
    Bmp,
    Gif,
    Tiff
}
