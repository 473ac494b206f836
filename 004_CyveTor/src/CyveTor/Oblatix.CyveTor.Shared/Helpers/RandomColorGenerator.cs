namespace Oblatix.CyveTor.Shared.Helpers
{
    using System;

    public static class RandomColorGenerator
    {
        private static readonly Random Random = new Random();

        public static int GetRandomColor()
        {
            lock (Random)
            {
                return FromHue(Random.Next(360));
            }
        }

        /// <summary>
        /// The same color for the same seed.
        /// </summary>
        public static int GetRandomColor(string seed)
        {
            var hash = 0;
            foreach (var character in seed)
            {
                hash = unchecked(hash * 31 + character);
            }

            return FromHue(Math.Abs(hash % 360));
        }

        private static int FromHue(int hue)
        {
            // A saturated, mid-light color of the given hue.
            double c = 0.6, x = c * (1 - Math.Abs(hue / 60d % 2 - 1)), m = 0.25;
            var (r, g, b) = hue < 60 ? (c, x, 0d) : hue < 120 ? (x, c, 0d) : hue < 180 ? (0d, c, x) : hue < 240 ? (0d, x, c) : hue < 300 ? (x, 0d, c) : (c, 0d, x);
            return ((int)((r + m) * 255) << 16) | ((int)((g + m) * 255) << 8) | (int)((b + m) * 255);
        }
    }
}
