/*
 * Distinguishes point geometries from rectangle geometries in latitude/longitude coordinates.
 */
namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
    public enum LatLngGeometryType
    {
        Point,
        Rectangle
    }
}
