// Stand-in for Android.Util.DisplayMetrics and TypedValue.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Dp = 1
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit == ComplexUnitType.Dp ? value * metrics.Density : value;
    }
}
