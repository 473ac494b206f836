using System;
using CyveTor.Places.Models;

namespace CyveTor.Places
{
    public static class AngleFinder
    {
        /// <summary>
        /// The angle in radians (0 to pi) at point between the legs to previous and to next.
        /// </summary>
        public static double FindAngle(GeoPoint point, GeoPoint previous, GeoPoint next)
        {
            var scale = Math.Cos(point.Lat * Math.PI / 180);
            double x1 = (previous.Lon - point.Lon) * scale, y1 = previous.Lat - point.Lat;
            double x2 = (next.Lon - point.Lon) * scale, y2 = next.Lat - point.Lat;
            return Math.Abs(Math.Atan2(x1 * y2 - y1 * x2, x1 * x2 + y1 * y2));
        }
    }
}
