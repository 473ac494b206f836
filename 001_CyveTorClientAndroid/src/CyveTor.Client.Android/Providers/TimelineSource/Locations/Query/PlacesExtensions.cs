/*
 * Converts lat/lng geometries and points from the timeline location entities into the GeoRect and
 * GeoPoint types of the places library, so that boundaries and distances can be handled with those
 * types.
 */
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Places;
using CyveTor.Places.Models;

namespace CyveTor.Client.Android.Providers.TimelineSource.Locations.Query
{
    public static class PlacesExtensions
    {
        public static GeoRect ToGeoRect(this LatLngGeometry geometry)
        {
            switch (geometry)
            {
                case LatLngPointGeometry point:
                    // A single point has no extent, so GeoRect.GetBoundsFromPoint derives a
                    // bounding rectangle around it.
                    return GeoRect.GetBoundsFromPoint(point.Point.ToGeoPoint());

                case LatLngRectangleGeometry rectangle:
                    return new GeoRect(rectangle.NorthEast.ToGeoPoint(), rectangle.SouthWest.ToGeoPoint());

                default:
                    // Any other geometry subtype throws here, and so does a null geometry, when it
                    // calls GetType().
                    throw new System.NotImplementedException($"Unknown geometry type: {geometry.GetType().Name}");
            }
        }

        public static GeoPoint ToGeoPoint(this LatLngPoint point)
        {
            return new GeoPoint(point.Lat, point.Lng);
        }

        public static double DistanceTo(this LatLngPoint point1, LatLngPoint point2)
        {
            // Both points are converted, and the distance is whatever GeoPoint.DistanceTo
            // computes.
            return point1.ToGeoPoint().DistanceTo(point2.ToGeoPoint());
        }
    }
}
