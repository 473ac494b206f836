/*
 * Wraps one latitude/longitude point as a geometry of the Point type.
 */
using System.Linq;
using Newtonsoft.Json;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
    public class LatLngPointGeometry : LatLngGeometry
    {
        private readonly LatLngPoint point;
        public LatLngPoint Point
        {
            get { return point; }
        }

        public LatLngPointGeometry(LatLngGeometryType type, LatLngPoint[] points)
            : base(type, points)
        {
            // Single throws InvalidOperationException unless the array holds exactly one point,
            // and this happens after the base constructor has already received the array.
            point = points.Single();
        }

        public static LatLngPointGeometry Create(LatLngPoint point)
        {
            return new LatLngPointGeometry(LatLngGeometryType.Point, new[]
                {
                    point
                });
        }

        public override LatLngGeometry CreateSelf(LatLngPoint[] points)
        {
            // The rebuilt geometry always has the Point type, whatever type this instance was
            // created with.
            return Create(points.Single());
        }
    }
}
