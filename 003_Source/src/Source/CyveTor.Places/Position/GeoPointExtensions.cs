using System;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
    public static class GeoPointExtensions
    {
        public static string GetGoogleMapsFormat(this GeoPoint geoPoint)
        {
            return geoPoint.Latitude.ToString().Replace(",", ".") + "," + geoPoint.Longitude.ToString().Replace(",", ".");
        }
    }
}
