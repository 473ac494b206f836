/*
 * Derives speeds, distances and activity likelihoods for PositionInterval. Four static tables
 * give, per activity, a minimum total distance, a minimum speed, a maximum speed and a speed above
 * which the score is reduced. CalculateProbableActivities scores every ActivityType except Tilting
 * through CalculateProbableActivity and keeps only positive scores, and MostProbableActivityType
 * picks from that result. Speeds are distance divided by 1000 and by the duration in hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
    public static class PositionIntervalHelper
    {
        /// <summary>
        /// An activity whose TotalDistance is below this value scores 0.
        /// </summary>
        private static readonly Dictionary<ActivityType, int> minTotalDistances;
        /// <summary>
        /// An activity whose Speed is below this value scores 0.
        /// </summary>
        private static readonly Dictionary<ActivityType, int> minSpeeds;
        /// <summary>
        /// Above this speed the activity still counts but its score drops from 100 to 80.
        /// </summary>
        private static readonly Dictionary<ActivityType, int> reducedProbabilitySpeeds;
        /// <summary>
        /// An activity whose Speed is above this value scores 0; activities without an entry have
        /// no upper limit.
        /// </summary>
        private static readonly Dictionary<ActivityType, int> maxSpeeds;

        static PositionIntervalHelper()
        {
            minTotalDistances = new Dictionary<ActivityType, int>
            {
                {ActivityType.Walking, 21},
                {ActivityType.Running, 21},
                {ActivityType.OnBicycle, 22},
                {ActivityType.InVehicle, 22}
            };

            minSpeeds = new Dictionary<ActivityType, int>
            {
                {ActivityType.Walking, 1},
                {ActivityType.Running, 1},
                {ActivityType.OnBicycle, 5},
                {ActivityType.InVehicle, 5}
            };

            reducedProbabilitySpeeds = new Dictionary<ActivityType, int>
            {
                {ActivityType.Walking, 13},
                {ActivityType.Running, 20}
            };

            maxSpeeds = new Dictionary<ActivityType, int>
            {
                {ActivityType.Walking, 20},
                {ActivityType.Running, 30}
            };
        }

        /// <summary>
        /// Clones each interval separately and returns a new array.
        /// </summary>
        public static PositionInterval[] Clone(this PositionInterval[] intervals)
        {
            return intervals
                .Select(i => i.Clone())
                .ToArray();
        }

        /// <summary>
        /// Uses straight-line displacement, so a round trip can yield a low speed while Speed stays
        /// high.
        /// </summary>
        public static double CalculateSpeedStartToEnd(this PositionInterval interval)
        {
            return interval.DistanceStartToEnd / 1000d / interval.Duration.TotalHours;
        }

        public static double CalculateSpeedTotal(this PositionInterval interval)
        {
            return interval.TotalDistance / 1000d / interval.Duration.TotalHours;
        }

        /// <summary>
        /// Endpoints whose accuracy circles overlap count as no movement at all, so small jitter
        /// does not become displacement.
        /// </summary>
        public static double CalculateDistanceStartToEnd(this PositionInterval interval)
        {
            return interval.StartPoint.PositionsOverlaps(interval.EndPoint)
                ? 0d
                : interval.StartPoint.Location.DistanceTo(interval.EndPoint.Location);
        }

        /// <summary>
        /// Uses the path with overlapping points dropped; .Value assumes the interval has at least
        /// one point.
        /// </summary>
        public static double CalculateDistanceTotal(this PositionInterval interval)
        {
            return PositionPointHelper.CalculatePathDistanceFromInaccuratePositions(interval.Points).Value;
        }

        /// <summary>
        /// Each activity gets a score from 0 to 100; minDuration defaults to zero, which disables
        /// the duration gate.
        /// </summary>
        public static ProbableActivity[] CalculateProbableActivities(this PositionInterval positionInterval, TimeSpan? minDuration = null)
        {
            return Enum.GetValues(typeof(ActivityType))
                .Cast<ActivityType>()
                .Where(activityType => activityType != ActivityType.Tilting)
                .Select(activityType => new ProbableActivity
                {
                    ActivityType = activityType,
                    Value = CalculateProbableActivity(positionInterval, activityType, minDuration ?? TimeSpan.Zero)
                })
                .Where(probableActivity => probableActivity.Value > 0)
                .ToArray();
        }

        /// <summary>
        /// Passes the scored array to an overload of MostProbableActivityType.
        /// </summary>
        public static ActivityType MostProbableActivityType(this PositionInterval interval, TimeSpan? minDuration = null)
        {
            var probableActivities = interval.CalculateProbableActivities(minDuration);
            return probableActivities.MostProbableActivityType();
        }

        /// <summary>
        /// Keeps points with timestamps inside the range, both bounds included, and calls the
        /// constructor directly, so the null-returning length checks of the factories are skipped.
        /// </summary>
        public static PositionInterval CreateFromRange(DateTime start, DateTime end, PositionPoint[] positionPoints)
        {
            var filteredPoints = positionPoints.Where(p => p.Timestamp >= start && p.Timestamp <= end).ToArray();
            return new PositionInterval(filteredPoints);
        }

        /// <summary>
        /// Rules run in order and the first failing one returns 0; Still and Unknown have no table
        /// entries, so only the duration gate and their own cases apply.
        /// </summary>
        private static int CalculateProbableActivity(PositionInterval interval, ActivityType activityType, TimeSpan minDuration)
        {
            var probability = 100d;

            // Unknown is exempt here because its own case below decides on the same duration test.
            if (activityType != ActivityType.Unknown && interval.Duration < minDuration)
            {
                return 0;
            }

            int result;
            // TryGetValue returning false means the activity has no such limit and the check is
            // skipped.
            if (minTotalDistances.TryGetValue(activityType, out result))
            {
                if (interval.TotalDistance < result)
                    return 0;
            }
            if (minSpeeds.TryGetValue(activityType, out result))
            {
                if (interval.Speed < result)
                    return 0;
            }
            if (maxSpeeds.TryGetValue(activityType, out result))
            {
                if (interval.Speed > result)
                    return 0;
            }
            // Example: Walking with TotalDistance 500 and Speed 15 passes 21, 1 and 20, then
            // exceeds 13, so probability becomes 100 / 1.25 = 80 and returns 80.
            if (reducedProbabilitySpeeds.TryGetValue(activityType, out result))
            {
                if (interval.Speed > result)
                    probability /= 1.25;
            }

            switch (activityType)
            {
                case ActivityType.Unknown:
                    // Scores 100 only when the interval is shorter than minDuration; with the
                    // default zero that needs End to precede Start.
                    return interval.Duration < minDuration ? 100 : 0;
                case ActivityType.Still:
                    // Bands on displacement: under 30 gives 100, under 50 gives 50, under 100
                    // gives 20, otherwise 0; for example 40 gives 50.
                    if (interval.DistanceStartToEnd < 30)
                        return 100;
                    if (interval.DistanceStartToEnd < 50)
                        return 50;
                    return interval.DistanceStartToEnd < 100 ? 20 : 0;
                case ActivityType.InVehicle:
                case ActivityType.OnBicycle:
                case ActivityType.Walking:
                case ActivityType.Running:
                    // Floor turns the possibly reduced probability into a whole score, 100 or 80.
                    return Convert.ToInt32(Math.Floor(probability));

                default:
                    // Any ActivityType value not listed above throws here once it reaches the
                    // switch.
                    throw new ArgumentOutOfRangeException(nameof(activityType), activityType.ToString());
            }
        }
    }
}
