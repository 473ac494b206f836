namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class ColorHelper
    {
        /// <summary>
        /// The RGB part of a color as six hex digits.
        /// </summary>
        public static string ToRgbString(this int color) => (color & 0xFFFFFF).ToString("X6");
    }
}
