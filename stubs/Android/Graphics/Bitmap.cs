// Stand-in for Android.Graphics (Bitmap, Canvas, Drawable): Android draws with Skia, and so does this, through SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap skiaBitmap)
        {
            SkiaBitmap = skiaBitmap;
        }

        internal SKBitmap SkiaBitmap { get; }

        public int Width => SkiaBitmap.Width;

        public int Height => SkiaBitmap.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = SkiaBitmap.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(stream);
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            SkiaBitmap.Dispose();
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        public enum Config
        {
            Argb8888
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas canvas;

        public Canvas(Bitmap bitmap)
        {
            canvas = new SKCanvas(bitmap.SkiaBitmap);
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }

        public int Height { get; }

        internal void Fill(uint argb) => canvas.Clear(new SKColor(argb));

        protected override void Dispose(bool disposing)
        {
            canvas.Dispose();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => 48;

        public virtual int IntrinsicHeight => 48;

        public void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public abstract void Draw(Canvas canvas);
    }

    /// <summary>
    /// An app icon: a square of one color that the resource id picks.
    /// </summary>
    public class BitmapDrawable : Drawable
    {
        readonly int resourceId;

        public BitmapDrawable(int resourceId)
        {
            this.resourceId = resourceId;
        }

        public Bitmap Bitmap
        {
            get
            {
                var bitmap = Bitmap.CreateBitmap(IntrinsicWidth, IntrinsicHeight, Bitmap.Config.Argb8888);
                using (var canvas = new Canvas(bitmap))
                    Draw(canvas);
                return bitmap;
            }
        }

        public override void Draw(Canvas canvas) => canvas.Fill(0xFF000000u | (uint)(resourceId * 2654435761u >> 8));
    }
}
