namespace Oblatix.CyveTor.Shared.Screenshots.Image
{
    public class ImageSize
    {
        private ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public static ImageSize Create(int width, int height) => new ImageSize(width, height);
    }
}
