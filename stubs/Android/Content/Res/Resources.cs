// Stand-in for Android.Content.Res.Resources: drawables by id and the display metrics.
using System;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public Android.Graphics.Drawables.Drawable GetDrawableForDensity(int id, int density) => GetDrawableForDensity(id, density, null);

        public Android.Graphics.Drawables.Drawable GetDrawableForDensity(int id, int density, Theme theme)
        {
            if (id == 0)
                throw new NotFoundException();
            return new Android.Graphics.Drawables.BitmapDrawable(id);
        }

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Exception
        {
        }
    }
}
