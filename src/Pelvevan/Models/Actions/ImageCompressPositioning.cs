namespace Pelvevan.Models.Actions;

/// <summary>
/// How an image is fitted into the target size.
/// </summary>
public enum ImageCompressPositioning
{
    Stretch,
    CenterFit,
    Fill,
    TopLeft,
    BottomRight
}
