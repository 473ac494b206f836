namespace Oblatix.CyveTor.Shared.Screenshots.Image
{
    public enum ImageFormat
    {
        Png
    }
}
