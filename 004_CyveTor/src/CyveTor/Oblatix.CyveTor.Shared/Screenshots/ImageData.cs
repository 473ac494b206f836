namespace Oblatix.CyveTor.Shared.Screenshots
{
    using Oblatix.CyveTor.Shared.Screenshots.Image;

    /// <summary>
    /// An encoded image.
    /// </summary>
    public class ImageData
    {
        public ImageData(byte[] data, ImageSize size)
        {
            Data = data;
            Size = size;
        }

        public byte[] Data { get; }

        public ImageSize Size { get; }
    }
}
