/*
 * Redraws an encoded image at a new size with SkiaSharp and returns it as JPEG. The requested
 * width and height form a box. With keepAspectRatio the image is scaled to fit inside that box.
 * Otherwise the output takes the box's shape, and positioning decides whether the image is
 * letterboxed or cropped. Unless enlarge is set, the image is not scaled up.
 */
using System;
using Pelvevan.Models.Actions;
using SkiaSharp;

namespace Pelvevan.Services;

public class ImageCompressor : IImageCompressor
{
    public byte[] CompressImage(byte[] image, int width, int height, bool keepAspectRatio, bool enlarge, int quality, ImageCompressPositioning positioning)
    {
        // SkiaSharp gives null for data it cannot decode, and that null becomes an
        // ArgumentException here.
        using var source = SKImage.FromEncodedData(image) ?? throw new ArgumentException("The data is not an image.", nameof(image));
        int sourceWidth = source.Width, sourceHeight = source.Height;

        // The box: a missing side follows the other side's scale; both missing keep the image's size.
        int boxWidth = width > 0 ? width : 0, boxHeight = height > 0 ? height : 0;
        // Zero or negative sides count as missing; for example, a 400×200 image with width 100 and
        // height 0 gets a box of 100×round(200·100/400) = 100×50.
        if (boxWidth == 0 && boxHeight == 0) (boxWidth, boxHeight) = (sourceWidth, sourceHeight);
        else if (boxWidth == 0) boxWidth = Math.Max(1, (int)Math.Round(sourceWidth * (double)boxHeight / sourceHeight));
        else if (boxHeight == 0) boxHeight = Math.Max(1, (int)Math.Round(sourceHeight * (double)boxWidth / sourceWidth));

        SKRect sourceRect = SKRect.Create(sourceWidth, sourceHeight);
        SKRect targetRect;
        int outputWidth = boxWidth, outputHeight = boxHeight;

        if (keepAspectRatio)
        {
            // The smaller ratio makes the image fit: 400×200 into a 300×300 box gives min(0.75,
            // 1.5) = 0.75, so 300×150; without enlarge, a 50×50 image in a 100×100 box stays
            // 50×50.
            var scale = Math.Min(boxWidth / (double)sourceWidth, boxHeight / (double)sourceHeight);
            if (!enlarge) scale = Math.Min(scale, 1);
            outputWidth = Math.Max(1, (int)Math.Round(sourceWidth * scale));
            outputHeight = Math.Max(1, (int)Math.Round(sourceHeight * scale));
            targetRect = SKRect.Create(outputWidth, outputHeight);
        }
        else
        {
            if (!enlarge)
            {
                // This shrinks the box by one factor until it lies inside the source, keeping the
                // box's shape; a 400×200 image with an 800×800 box gives 0.25 and a 200×200
                // output.
                var shrink = Math.Min(1, Math.Min(sourceWidth / (double)boxWidth, sourceHeight / (double)boxHeight));
                outputWidth = Math.Max(1, (int)Math.Round(boxWidth * shrink));
                outputHeight = Math.Max(1, (int)Math.Round(boxHeight * shrink));
            }
            targetRect = SKRect.Create(outputWidth, outputHeight);
            // Any other positioning leaves both rectangles whole, so the image is stretched over
            // the output.
            switch (positioning)
            {
                case ImageCompressPositioning.CenterFit:
                    // The whole image, as large as fits, centred on the box.
                    var fit = Math.Min(outputWidth / (double)sourceWidth, outputHeight / (double)sourceHeight);
                    float fitWidth = (float)(sourceWidth * fit), fitHeight = (float)(sourceHeight * fit);
                    targetRect = SKRect.Create((outputWidth - fitWidth) / 2, (outputHeight - fitHeight) / 2, fitWidth, fitHeight);
                    break;
                case ImageCompressPositioning.Fill:
                case ImageCompressPositioning.TopLeft:
                case ImageCompressPositioning.BottomRight:
                    // The box filled, the part of the image that overflows cut off: evenly, at the
                    // right and bottom, or at the left and top.
                    var cover = Math.Max(outputWidth / (double)sourceWidth, outputHeight / (double)sourceHeight);
                    // The crop is in source pixels and has the output's shape; a 400×200 image
                    // into 100×100 gives cover 0.5 and a 200×200 crop starting at x 100 for Fill,
                    // 0 for TopLeft and 200 for BottomRight.
                    float cropWidth = (float)(outputWidth / cover), cropHeight = (float)(outputHeight / cover);
                    float left = positioning switch
                    {
                        ImageCompressPositioning.TopLeft => 0,
                        ImageCompressPositioning.BottomRight => sourceWidth - cropWidth,
                        _ => (sourceWidth - cropWidth) / 2
                    };
                    float top = positioning switch
                    {
                        ImageCompressPositioning.TopLeft => 0,
                        ImageCompressPositioning.BottomRight => sourceHeight - cropHeight,
                        _ => (sourceHeight - cropHeight) / 2
                    };
                    sourceRect = SKRect.Create(left, top, cropWidth, cropHeight);
                    break;
            }
        }

        using var surface = SKSurface.Create(new SKImageInfo(outputWidth, outputHeight, SKColorType.Rgba8888, SKAlphaType.Premul));
        var canvas = surface.Canvas;
        // White shows through transparent pixels and the CenterFit margins, since JPEG keeps no
        // alpha.
        canvas.Clear(SKColors.White);
        using var paint = new SKPaint { IsAntialias = true };
        canvas.DrawImage(source, sourceRect, targetRect, new SKSamplingOptions(SKCubicResampler.Mitchell), paint);
        using var result = surface.Snapshot();
        using var data = result.Encode(SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 0, 100));
        return data.ToArray();
    }
}
