/*
 * Formats a GeoPoint as "lat,lon" text, changing any comma in the culture-formatted numbers to a
 * dot.
 */
using System;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
    public static class GeoPointExtensions
    {
        public static string GetGoogleMapsFormat(this GeoPoint geoPoint)
        {
            return geoPoint.Lat.ToString().Replace(",", ".") + "," + geoPoint.Lon.ToString().Replace(",", ".");
        }
    }
}
