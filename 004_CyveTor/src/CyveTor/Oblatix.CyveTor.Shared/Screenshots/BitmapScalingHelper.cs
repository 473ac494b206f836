using System;
using SkiaSharp;

namespace Oblatix.CyveTor.Shared.Screenshots.SkiaSharp
{
    using Oblatix.CyveTor.Shared.Screenshots.Image;

    public static class BitmapScalingHelper
    {
        /// <summary>
        /// Decodes an image, scales it (by the factor when one is given, else to fit the size) and encodes it again.
        /// </summary>
        public static ImageData ResizeBitmap(byte[] data, ImageFormatAndQuality formatAndQuality, double? scaleFactor, ImageSize maxSize)
        {
            using (var source = SKBitmap.Decode(data))
            {
                var scale = scaleFactor ?? Math.Min((double)maxSize.Width / source.Width, (double)maxSize.Height / source.Height);
                var size = ImageSize.Create(Math.Max(1, (int)Math.Round(source.Width * scale)), Math.Max(1, (int)Math.Round(source.Height * scale)));
                using (var scaled = source.Resize(new SKImageInfo(size.Width, size.Height), new SKSamplingOptions(SKFilterMode.Linear)))
                using (var encoded = scaled.Encode(formatAndQuality.Format == ImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, formatAndQuality.Quality))
                {
                    return new ImageData(encoded.ToArray(), size);
                }
            }
        }
    }
}
