/*
 * Represents a rectangle geometry given by its north-east and south-west corners, which are read
 * by position from the point array.
 */
using Newtonsoft.Json;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
    public class LatLngRectangleGeometry : LatLngGeometry
    {
        private readonly LatLngPoint northEast;
        private readonly LatLngPoint southWest;

        public LatLngPoint NorthEast
        {
            get { return northEast; }
        }

        public LatLngPoint SouthWest
        {
            get { return southWest; }
        }

        public LatLngRectangleGeometry(LatLngGeometryType type, LatLngPoint[] points)
            : base(type, points)
        {
            // Index 0 is always the north-east corner and index 1 the south-west one. An array
            // shorter than two throws IndexOutOfRangeException, and any further points are ignored
            // here.
            northEast = points[0];
            southWest = points[1];
        }

        public static LatLngRectangleGeometry Create(LatLngPoint northEastPoint, LatLngPoint southWestPoint)
        {
            return new LatLngRectangleGeometry(LatLngGeometryType.Rectangle, new[]
                {
                    northEastPoint, southWestPoint
                });
        }

        public static LatLngRectangleGeometry Create(LatLngPoint[] points)
        {
            return new LatLngRectangleGeometry(LatLngGeometryType.Rectangle, points);
        }

        public override LatLngGeometry CreateSelf(LatLngPoint[] points)
        {
            // Forwards the array unchanged, so the rebuilt rectangle has the Rectangle type and
            // the same corner order.
            return Create(points);
        }
    }
}
