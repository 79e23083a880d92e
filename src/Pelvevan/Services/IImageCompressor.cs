using Pelvevan.Models.Actions;

namespace Pelvevan.Services;

/// <summary>
/// Resizes and re-encodes an image.
/// </summary>
public interface IImageCompressor
{
    /// <summary>
    /// The image scaled to width x height (a size of 0 or less keeps the image's own, or follows
    /// the other side's scale), placed as positioning says and encoded as JPEG at quality (0-100).
    /// With keepAspectRatio the image is fitted inside the box and the result has the fitted
    /// size. Without enlarge an image is never scaled above its own size.
    /// </summary>
    byte[] CompressImage(byte[] image, int width, int height, bool keepAspectRatio, bool enlarge, int quality, ImageCompressPositioning positioning);
}
