/*
 * Turns a stream of location and activity-detection events into an array of timeline parts (places
 * and paths). GetTimeline sorts the events, trims them at a cutoff time, splits them at tracking
 * restarts or position outages, cleans each piece and hands it to GetTimelinePart. It then merges
 * similar neighbouring parts across those splits. Each piece goes through GetPositionIntervals for
 * clustered positions, then GetActivityIntervals for an ordered chain of activity merges that
 * consult those positions, then place and path building, path outlier removal, timeline fixes and
 * known-place lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Core.Extensions;
using CyveTor.Places.Activity;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places
{
    public class TimelineService
    {
        /// <summary>
        /// Public static and writable, so every caller shares these three tests. The int is handed
        /// to IsSameActivityType as its duration argument, and each call site picks its own value.
        /// </summary>
        public static Func<ActivityInterval, ActivityInterval, int, bool> selectSameActivity = (first, second, duration) => first.IsSameActivityType(second, duration);
        /// <summary>
        /// An interval with the default, unset ActivityType counts as neither movement nor still,
        /// so it fails both selectMovementActivity and selectStillActivity.
        /// </summary>
        public static Func<ActivityInterval, bool> selectMovementActivity = activity => activity.ActivityType != ActivityType.Still && activity.ActivityType != default(ActivityType);
        public static Func<ActivityInterval, bool> selectStillActivity = activity => activity.ActivityType == ActivityType.Still;

        public static ITimelinePart[] GetTimeline(ILocationEvent[] events, KnownPlace[] knownPlaces,
            double minPlaceDistance,
            TimeSpan? minTimeOnPlace = null, double minAccuracy = 500)
        {
            // Sorting first matters for two later steps: the cutoff below uses TakeWhile, which
            // stops at the first later event, and SplitIntoParts relies on chronological order.
            events = events.OrderBy(x => x.UtcTimestamp).ToArray();

            // Only positions whose Accuracy is at most minAccuracy count here. If there are none,
            // no trimming is done.
            var lastEvent = events.LastOrDefault(e => e is PositionDetectionEvent positionEvent && positionEvent.Accuracy <= minAccuracy);

            if (lastEvent != null)
            {
                var endDate = events.Last().UtcTimestamp.AddHours(ConstantPool.GetDouble(15));
                // The cutoff is the later of two times: the newest event plus an hour offset from
                // ConstantPool, or the newest accurate position.
                var cutoff = endDate >= lastEvent.UtcTimestamp ? endDate : lastEvent.UtcTimestamp;

                events = events
                    .TakeWhile(e => e.UtcTimestamp <= cutoff).ToArray();
            }

            // Select is lazy, so each piece is cleaned only when the SelectMany below pulls it.
            var data = SplitIntoParts(events).Select(CleanDataService.CleanData);

            // Pieces are turned into timeline parts one by one and flattened in order.
            // MergeSameNearParts can then join parts that ended up on both sides of a split.
            return TimelinePartsExtensions.MergeSameNearParts(data
                .SelectMany(dataPart =>
                    GetTimelinePart(dataPart, minPlaceDistance, minTimeOnPlace ?? TimeSpan.FromMinutes(ConstantPool.GetDouble(7)),
                        knownPlaces, minAccuracy))
                .ToArray());
        }

        protected static (PositionInterval[] positionIntervals, PositionPoint[] positionPoints) GetPositionIntervals(ILocationEvent[] events,
            double minPlaceDistance, TimeSpan minTimeOnPlace, double minAccuracy)
        {
            // The time window handed to the clustering of position points.
            var clusterTime = TimeSpan.FromMinutes(ConstantPool.GetDouble(6));
            var onlyPositionEvents = events.OfType<PositionDetectionEvent>().ToArray();
            // Activity intervals here are built without any position intervals, because none exist
            // yet. They only steer the repair of the raw points.
            var activityIntervals = ActivityIntervals.GetActivityIntervals(events.OfType<ActivityDetectionEvent>().ToArray(), new PositionInterval[0]);
            // Neighbouring intervals match when both are moving horizontally or both are not.
            Func<PositionInterval, PositionInterval, bool> intervalMatcher = (previous, current) =>
                previous.IsMovingInHorizontal(TimeSpan.Zero) == current.IsMovingInHorizontal(TimeSpan.Zero);

            // The repaired points are returned alongside the intervals so that later steps can
            // look at individual fixes, not only at clusters.
            var positionPoints = FixPositionIntervals.FixPositionPoints(FixPositionIntervals.CreatePositionPoints(onlyPositionEvents), activityIntervals,
                minTimeOnPlace, minAccuracy);

            // Read inside out: cluster the points by clusterTime, merge still clusters using
            // minPlaceDistance for both distance arguments, fold unknown-movement intervals, then
            // join neighbours that agree under intervalMatcher.
            var positionIntervals = FixPositionIntervals.MergeSequentialIntervals(
                FixPositionIntervals.MergeUnknownMovementIntervals(FixPositionIntervals.MergeStillIntervals(FixPositionIntervals.GetPositionIntervals(positionPoints, clusterTime), minPlaceDistance, minPlaceDistance)),
                (previous, current, rest) => intervalMatcher(previous, current));

            return (positionIntervals, positionPoints);
        }

        protected static ActivityInterval[] GetActivityIntervals(ILocationEvent[] events,
            PositionInterval[] positionIntervals,
            PositionPoint[] positionPoints,
            double minPlaceDistance, TimeSpan minTimeOnPlace)
        {
            // Shared by the local functions below. Each stage reads the array left by the stage
            // before it, so the call order at the bottom is the algorithm.
            ActivityInterval[] intervals;

            if (positionIntervals.Length > ConstantPool.GetInt32(13))
                positionIntervals[ConstantPool.GetInt32(13)].CalculateProbableActivities(default(TimeSpan?));

            // The largest time gap, in minutes from ConstantPool, that the gap-based merges below
            // may close.
            var maxGap = TimeSpan.FromMinutes(ConstantPool.GetDouble(16));

            var onlyActivityDetectionEvents = events.OfType<ActivityDetectionEvent>().ToArray();
            intervals = ActivityIntervals.GetActivityIntervals(onlyActivityDetectionEvents, positionIntervals);

            // With no activity events there is nothing to refine, so the piece yields no timeline.
            if (!intervals.Any())
            {
                return new ActivityInterval[0];
            }

            RefineActivities();
            RefinePositionIntervals();
            MergeShortGaps();
            RemoveShortActivities();
            FilterEmptyIntervals();

            return intervals;

            void RefineActivities()
            {
                // The first pass joins any pair whose previous interval is shorter than a seconds
                // threshold, whatever the two activity types are.
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    previous.Duration < TimeSpan.FromSeconds(ConstantPool.GetDouble(5)));
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, IsCloseInTime);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, IsContinuousWithActivities);
            }

            void RefinePositionIntervals()
            {
                // Movement intervals are checked against the GPS data before like-for-like runs
                // are merged. The still merge after it works on the output of
                // ActivityIntervalExtensions.Clone rather than on the current array.
                intervals = FixActivityIntervals.ConjunctMovementWithGpxData(intervals, positionIntervals, positionPoints);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = FixActivityIntervals.ConjunctMergeStillWithGpxData(ActivityIntervalExtensions.Clone(intervals), positionIntervals);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    selectStillActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
            }

            void MergeShortGaps()
            {
                // Movement merges run both before and after the short-still merge, so movement
                // runs split by a still gap that was just merged away can be joined as well.
                intervals = FixActivityIntervals.MergeConjunctSequentialMovementWithGpxData(intervals, positionIntervals, positionPoints, maxGap);
                intervals = FixActivityIntervals.MergeConjunctSequentialShortStillWithGpxData(intervals, positionIntervals, positionPoints, minTimeOnPlace);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    selectStillActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = FixActivityIntervals.MergeConjunctSequentialMovementWithGpxData(intervals, positionIntervals, positionPoints, maxGap);
            }

            void RemoveShortActivities()
            {
                // Order matters here. Short movement inside a place is relabelled first, then
                // still-only options are cleaned, then still runs are closed, and the gap-based
                // merges run last.
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, IsCloseWithin);
                intervals = FixActivityIntervals.CleanStillFromNonPlaceActivities(intervals, ConstantPool.GetInt32(15), minTimeOnPlace);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, HasStillSegment);
                intervals = FixActivityIntervals.MergeConjunctSequentialMovementWithGpxData(intervals, positionIntervals, positionPoints, maxGap);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, IsCloseToPrevious);
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, IsMergeableGap);
            }

            void FilterEmptyIntervals()
            {
                // Uses the shared AreSameActivityIntervals test, with a minute threshold taken
                // from ConstantPool.
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next, following) =>
                    AreSameActivityIntervals(previous, next, following, TimeSpan.FromMinutes(ConstantPool.GetDouble(7))));
                intervals = FixActivityIntervals.JoinMovementSensorDataWithGpxData(intervals, positionIntervals, positionPoints, false);
                intervals = FixActivityIntervals.MergeConjunctSequentialMovementWithGpxData(intervals, positionIntervals, positionPoints, maxGap);
                // The final movement merge passes 0 as the duration argument.
                intervals = FixActivityIntervals.MergeSequentialIntervals(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, 0));
                // Intervals that still have no activity type are dropped from the result.
                intervals = intervals.Where(interval => interval.ActivityType != default(ActivityType)).ToArray();
            }

            bool IsCloseInTime(ActivityInterval previous, ActivityInterval next)
            {
                if (!selectMovementActivity(previous) ||
                    !selectSameActivity(previous, next, ConstantPool.GetInt32(12)))
                {
                    return false;
                }
                // Works on a signed difference. If next starts before previous ends, the gap is
                // negative and always counts as close.
                return next.Start - previous.End < maxGap;
            }

            bool IsContinuousWithActivities(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                // True when any later interval has the same activity as a still previous and
                // starts less than minTimeOnPlace after previous ends. An empty following gives
                // false.
                return following.FirstOrDefault(candidate =>
                    selectStillActivity(previous) &&
                    selectSameActivity(previous, candidate, ConstantPool.GetInt32(12)) &&
                    candidate.Start - previous.End < minTimeOnPlace) != null;
            }

            bool IsCloseWithin(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                return HasMovementSegment(previous, next, following, minTimeOnPlace);
            }

            bool IsMergeableGap(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                return IsStillSegmentAdjacent(previous, next, following, minTimeOnPlace);
            }

            bool IsCloseToPrevious(ActivityInterval previous, ActivityInterval next)
            {
                return IsSameActivityAtInterval(previous, next, ConstantPool.GetInt32(15));
            }

            // Both intervals are copied with Clone before JoinSensorDataWithGpxData runs, and the
            // test reads only the copies, so the intervals in the list are not passed to it.
            bool IsSameActivityAtInterval(ActivityInterval previous, ActivityInterval next, int duration)
            {
                var previousInterval = previous.Clone();
                var nextInterval = next.Clone();
                FixActivityIntervals.JoinSensorDataWithGpxData(previousInterval, positionIntervals, positionPoints);
                FixActivityIntervals.JoinSensorDataWithGpxData(nextInterval, positionIntervals, positionPoints);
                if (!selectStillActivity(previousInterval))
                {
                    return false;
                }
                return selectSameActivity(previousInterval, nextInterval, duration);
            }

            // This predicate has a side effect. When it returns true, it has already relabelled
            // the run of following intervals as certain Still.
            bool HasStillSegment(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                if (!selectStillActivity(previous))
                {
                    return false;
                }

                // Takes the leading run of following intervals for which IsOneOfOptions reports
                // Still at the ConstantPool threshold, and stops at the first interval that fails.
                var stillIntervals = following
                    .TakeWhile(interval => interval.ProbableActivities.IsOneOfOptions(ActivityType.Still, ConstantPool.GetDouble(17)))
                    .ToArray();
                if (!stillIntervals.Any())
                {
                    return false;
                }

                var from = stillIntervals.First().Start;
                var to = stillIntervals.Last().End;
                // The run is measured from its first start to its last end, gaps included. For
                // example, runs of 10:00–10:03 and 10:05–10:09 span 9 minutes, so they pass when
                // minTimeOnPlace is 5 minutes.
                if (to - from < minTimeOnPlace)
                {
                    return false;
                }

                var place = PositionInterval.CreateIntervalOrNull(positionPoints
                    .Where(point => point.Timestamp >= from && point.Timestamp <= to)
                    .ToArray());
                // The run must have position fixes, and they must not drift further start to end
                // than a ConstantPool distance.
                if (place == null || place.DistanceStartToEnd > ConstantPool.GetDouble(18))
                {
                    return false;
                }

                foreach (var interval in stillIntervals)
                {
                    interval.ProbableActivities = new[]
                        {new ProbableActivity {ActivityType = ActivityType.Still, Value = ConstantPool.GetInt32(12)}};
                }

                return true;
            }

            // Spots a short trip that leaves a still interval and returns to a still interval
            // without going anywhere, and relabels the movement between them as Still.
            bool HasMovementSegment(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following, TimeSpan timeLimit)
            {
                if (!selectStillActivity(previous)) return false;
                if (!selectMovementActivity(next)) return false;

                var movement = following.TakeWhile(interval => selectMovementActivity(interval)).ToArray();

                // Take(1) then SingleOrDefault gives null both when nothing follows the movement
                // run and when the next interval is not Still.
                var nextStill = following
                    .Skip(movement.Length)
                    .Take(1)
                    .SingleOrDefault(interval => interval.ActivityType == ActivityType.Still);
                if (nextStill == null)
                {
                    return false;
                }

                // For example, a still interval ends at 12:00 and the next one starts at 12:04.
                // The 4-minute gap passes a 7-minute timeLimit.
                if (nextStill.Start - previous.End >= timeLimit)
                {
                    return false;
                }

                var place = PositionIntervalHelper.CreateFromRange(previous.Start, nextStill.End, positionPoints);
                // With no positions in the range, place is null and the check passes. Only a
                // measured drift beyond minPlaceDistance rejects the trip.
                if (place != null && place.DistanceStartToEnd > minPlaceDistance)
                {
                    return false;
                }

                foreach (var interval in movement)
                {
                    interval.ProbableActivities = new[]
                        {new ProbableActivity {ActivityType = ActivityType.Still, Value = ConstantPool.GetInt32(12)}};
                }

                return true;
            }
        }

        private static ITimelinePart[] GetTimelinePart(ILocationEvent[] dataPart,
            double minPlaceDistance, TimeSpan minTimeOnPlace, KnownPlace[] knownPlaces, double minAccuracy)
        {
            var (positionIntervals, positionPoints) =
                GetPositionIntervals(dataPart, minPlaceDistance, minTimeOnPlace, minAccuracy);

            var activityIntervals = GetActivityIntervals(dataPart, positionIntervals, positionPoints,
                minPlaceDistance, minTimeOnPlace);

            if (!activityIntervals.Any())
            {
                return new ITimelinePart[0];
            }

            // Position events are rebuilt from the repaired points, so places and paths use the
            // corrected locations, not the raw input.
            var positionEvents = positionPoints.Select(point =>
                    new PositionDetectionEvent(point.Timestamp, point.Location, point.Accuracy))
                .ToArray();

            var timelines = PlacesFromActivitiesService.GetTimeline(activityIntervals, positionEvents);

            if (!timelines.Any())
            {
                return new ITimelinePart[0];
            }

            timelines = timelines
                .Select(t =>
                {
                    switch (t)
                    {
                        case TimelinePath path:
                            // Only paths are changed. WithPoints receives the points left after
                            // angle outlier removal, and places pass through untouched.
                            return path.WithPoints(CleanDataService.RemoveOutliersByAngle(path.Points.ToArray()));
                        default:
                            return t;
                    }
                })
                .ToArray();

            timelines = FixTimelineParts(timelines);
            // Known places are set on the places taken from timelines just before it is returned.
            AssignKnownPlaces(timelines.OfType<TimelinePlace>().ToArray(), knownPlaces);

            return timelines;
        }

        /// <summary>
        /// Splits the events where tracking started anew or positions became unavailable: what was recorded
        /// on either side of such a break is worked out on its own, and the parts are joined again afterwards.
        /// </summary>
        private static IEnumerable<ILocationEvent[]> SplitIntoParts(ILocationEvent[] events)
        {
            // The marker events themselves are never added. A run of markers in a row yields no
            // empty piece, because a piece is emitted only when it has events. For example, [P1,
            // TrackingStarted, P2, P3, Unavailable] gives [P1] and [P2, P3].
            var part = new List<ILocationEvent>();
            foreach (var locationEvent in events)
            {
                if (locationEvent is TrackingStartedEvent || locationEvent is PositionDetectionUnavailableEvent)
                {
                    if (part.Any())
                        yield return part.ToArray();
                    part = new List<ILocationEvent>();
                    continue;
                }

                part.Add(locationEvent);
            }

            if (part.Any())
                yield return part.ToArray();
        }

        /// <summary>
        /// Walks that never left a place are folded into it, one-point unknown paths become places,
        /// touching places that are the same are merged, and paths are joined to their neighbouring places.
        /// </summary>
        private static ITimelinePart[] FixTimelineParts(ITimelinePart[] timelineParts)
        {
            // The steps run from the innermost call outward, in the order the summary lists them.
            return FixTimelineDataService.ModifyPathsToIncludePlaceNeighbouringLocations(
                FixTimelineDataService.MergeSameNeighbouringPlaces(
                    FixTimelineDataService.NormalizeParts(
                        FixTimelineDataService.MergeWalkingPathsInSamePlace(timelineParts))));
        }

        /// <summary>
        /// Gives each place the known place that contains its centre.
        /// </summary>
        private static void AssignKnownPlaces(TimelinePlace[] places, KnownPlace[] knownPlaces)
        {
            foreach (var place in places)
            {
                // The first known place in array order wins when several contain the centre. With
                // none, KnownPlace is set to null.
                place.KnownPlace = knownPlaces.FirstOrDefault(knownPlace => knownPlace.Contains(place.CenterPoint.Location));
            }
        }

        /// <summary>
        /// A pair test for two movement intervals. middle is the second element of intervals, or
        /// null when there are fewer than two.
        /// </summary>
        internal static bool AreSameActivityIntervals(ActivityInterval first, ActivityInterval last,
            IEnumerable<ActivityInterval> intervals, TimeSpan maxDuration)
        {
            var middle = intervals.Skip(1).Take(1).SingleOrDefault();

            if (!selectMovementActivity(first))
                return false;

            if (!selectMovementActivity(last))
                return false;

            // A short first interval always joins. After that, a long last interval blocks the
            // join. For example, with maxDuration at 7 minutes, a 20-minute walk followed by a
            // 3-minute walk reaches the middle checks.
            if (first.Duration <= maxDuration)
                return true;

            if (last.Duration > maxDuration)
                return false;

            if (middle == null)
                return true;

            if (!selectMovementActivity(middle))
                return true;

            // With a movement middle, the join is refused when
            // IsProbableActivitiesMoreSimilarThanOther holds for first's activities against
            // middle's and last's.
            if (first.ProbableActivities.IsProbableActivitiesMoreSimilarThanOther(middle.ProbableActivities, last.ProbableActivities))
                return false;

            return true;
        }

        /// <summary>
        /// Movement followed by a still run that is too short to be a stay. In that case the run's
        /// Still option is filtered out and true is returned.
        /// </summary>
        internal static bool IsStillSegmentAdjacent(ActivityInterval first, ActivityInterval last,
            IEnumerable<ActivityInterval> intervals, TimeSpan minTimeOnStill)
        {
            if (!selectMovementActivity(first))
                return false;

            if (!selectStillActivity(last))
                return false;

            var stillIntervals = intervals
                .TakeWhile(activity => selectStillActivity(activity))
                .ToArray();

            // Adds up durations rather than measuring the span, so gaps between still intervals
            // don't count. For example, 2 + 3 minutes is 5, which is below a 7-minute
            // minTimeOnStill.
            if (new TimeSpan(stillIntervals.Sum(interval => interval.Duration.Ticks)) >= minTimeOnStill)
                return false;

            foreach (var interval in stillIntervals)
            {
                // Each interval in the run is changed in place. NormalizeProbableActivities
                // receives a filter that passes every option except Still.
                interval.ProbableActivities = interval.ProbableActivities.NormalizeProbableActivities(probableActivity => probableActivity.ActivityType != ActivityType.Still);
            }

            return true;
        }
    }
}
