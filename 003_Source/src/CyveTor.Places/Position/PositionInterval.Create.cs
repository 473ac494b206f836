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

        public static PositionInterval Create(DateTime start, DateTime end, PositionPoint[] points)
        {
            return CreateIntervalWithSinglePointOrMoreOrNull(points.Where(p => p.Timestamp >= start && p.Timestamp <= end).ToArray());
        }
    }
}
