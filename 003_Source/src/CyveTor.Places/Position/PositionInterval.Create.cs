using System;
using System.Linq;

namespace CyveTor.Places.Position
{
    public partial class PositionInterval
    {
        public PositionInterval(PositionPoint[] points)
        {
            this.points = points;
            distanceStartToEnd = new Lazy<double>(this.CalculateDistanceStartToEnd);
            totalDistance = new Lazy<double>(this.CalculateDistanceTotal);
        }

        public PositionPoint[] PositionPoints => Points;

        public static PositionInterval Create(PositionPoint[] points)
        {
            return CreateIntervalWithSinglePointOrMoreOrNull(points);
        }

        public static PositionInterval Create(DateTime start, DateTime end, PositionPoint[] points)
        {
            return Create(points.Where(p => p.Timestamp >= start && p.Timestamp <= end).ToArray());
        }
    }
}
