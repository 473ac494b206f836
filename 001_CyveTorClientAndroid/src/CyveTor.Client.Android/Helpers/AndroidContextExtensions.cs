/*
 * Converts a density-independent pixel count into physical pixels using the context's display
 * metrics, truncating any fraction toward zero.
 */
using Android.Content;
using Android.Util;

namespace CyveTor.Client.Android.Helpers
{
    public static class AndroidContextExtensions
    {
        public static int ConvertDensityPixelsToPixels(this Context context, int dp)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dp, dp,
                context.Resources.DisplayMetrics);
        }
    }
}
