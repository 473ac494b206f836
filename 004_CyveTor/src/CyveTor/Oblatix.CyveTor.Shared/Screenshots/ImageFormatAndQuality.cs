namespace Oblatix.CyveTor.Shared.Screenshots
{
    using Oblatix.CyveTor.Shared.Screenshots.Image;

    public class ImageFormatAndQuality
    {
        private ImageFormatAndQuality(ImageFormat format, int quality)
        {
            Format = format;
            Quality = quality;
        }

        public ImageFormat Format { get; }

        public int Quality { get; }

        public static ImageFormatAndQuality Create(ImageFormat format, int quality) => new ImageFormatAndQuality(format, quality);
    }
}
