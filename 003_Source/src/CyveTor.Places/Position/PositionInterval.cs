/*
 * Wraps an array of position points as one interval, whose start and end are the first and last
 * array elements rather than the earliest and latest timestamps. The static factories return null
 * when the array is too short. Distances come from lazily computed fields, and speeds and activity
 * guesses are recomputed on each read through PositionIntervalHelper extensions. Log and LogShort
 * turn the interval into text for debug logging.
 */
using System;
using System.Linq;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Position
{
    public partial class PositionInterval : ILog
    {
        /// <summary>
        /// Holds the points in the order they were given; nothing here sorts them by timestamp.
        /// </summary>
        private readonly PositionPoint[] points;
        /// <summary>
        /// Computed on first access and then reused; read through DistanceStartToEnd.
        /// </summary>
        private readonly Lazy<double> distanceStartToEnd;
        /// <summary>
        /// Computed on first access and then reused; read through TotalDistance, which Speed and
        /// the activity scoring depend on.
        /// </summary>
        private readonly Lazy<double> totalDistance;
        /// <summary>
        /// First and Last throw InvalidOperationException on an empty array, so Start, End and
        /// Duration need at least one point.
        /// </summary>
        public PositionPoint StartPoint => Points.First();
        public PositionPoint EndPoint => Points.Last();
        public PositionPoint[] Points => points;

        public DateTime Start => StartPoint.Timestamp;
        public DateTime End => EndPoint.Timestamp;

        public bool HasPoints => Points?.Any() == true;

        /// <summary>
        /// Not cached: each read divides TotalDistance by Duration again, and a zero Duration gives
        /// infinity or NaN from double division rather than an exception.
        /// </summary>
        public double Speed => this.CalculateSpeedTotal();
        public double SpeedStartToEnd => this.CalculateSpeedStartToEnd();
        public double DistanceStartToEnd => distanceStartToEnd.Value;
        public double TotalDistance => totalDistance.Value;
        /// <summary>
        /// Zero for a single-point interval, and negative if the last point is older than the
        /// first.
        /// </summary>
        public TimeSpan Duration => EndPoint.Timestamp - StartPoint.Timestamp;

        /// <summary>
        /// Needs at least two points, so Duration can be non-zero.
        /// </summary>
        public static PositionInterval CreateIntervalOrNull(PositionPoint[] points)
        {
            if (points.Length < 2)
            {
                return null;
            }

            return new PositionInterval(points);
        }

        /// <summary>
        /// Accepts a lone point, whose Duration is then zero.
        /// </summary>
        public static PositionInterval CreateIntervalWithSinglePointOrMoreOrNull(PositionPoint[] points)
        {
            if (points.Length < 1)
            {
                return null;
            }

            return new PositionInterval(points);
        }

        /// <summary>
        /// Lists every activity with a positive score, highest first, for example "Walking
        /// (80.00),Still (20.00)".
        /// </summary>
        public string Log(bool useUtcTime)
        {
            var separator = ",";

            var activityTypes = string.Join(
                separator,
                this.CalculateProbableActivities()
                    .OrderByDescending(p => p.Value)
                    .Select(x => $"{x.ActivityType} ({x.Value:n})")
            );

            return string.Format(
                "Start: {0}, End: {1}, Activities: {2}, Start => Location:{3} Accuracy:{4}, End => Location:{5} Accuracy:{6}",
                useUtcTime ? Start.ToString("yyyy/MM/dd HH:mm:ss") : Start.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"),
                useUtcTime ? End.ToString("yyyy/MM/dd HH:mm:ss") : End.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"),
                activityTypes,
                StartPoint.Location.ToString(),
                StartPoint.Accuracy,
                EndPoint.Location.ToString(),
                EndPoint.Accuracy
            );
        }

        public string LogShort(bool useUtcTime)
        {
            return "Start: "
                   + (useUtcTime ? Start.ToString("yyyy/MM/dd HH:mm:ss") : Start.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"))
                   + ", End: "
                   + (useUtcTime ? End.ToString("yyyy/MM/dd HH:mm:ss") : End.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"))
                   + ", Speed: "
                   + this.MostProbableActivityType().ToString()
                ;
        }

        /// <summary>
        /// Builds a new interval from the same Points array.
        /// </summary>
        public PositionInterval Clone()
        {
            return new PositionInterval(Points);
        }
    }
}
