using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places
{
    public class TimelineService
    {
        public static Func<ActivityInterval, ActivityInterval, int, bool> selectSameActivity = (first, second, duration) => Holder48.a(first, second, duration);
        public static Func<ActivityInterval, bool> selectMovementActivity = activity => Holder40.a(activity) != ActivityType.Still && Holder40.a(activity) != default(ActivityType);
        public static Func<ActivityInterval, bool> selectStillActivity = activity => Holder40.a(activity) == ActivityType.Still;

        public static ITimelinePart[] GetTimeline(ILocationEvent[] events, KnownPlace[] knownPlaces,
            double minPlaceDistance,
            TimeSpan? minTimeOnPlace = null, double minAccuracy = 500)
        {
            events = events.OrderBy(x => Holder120.a(x)).ToArray();

            var lastEvent = events.LastOrDefault(e => e is PositionDetectionEvent positionEvent && Holder01.a(positionEvent) <= minAccuracy);

            if (lastEvent != null)
            {
                var endDate = Holder120.a(events.Last()).AddHours(ConstantPool.GetDouble(15));
                var cutoff = endDate >= Holder120.a(lastEvent) ? endDate : Holder120.a(lastEvent);

                events = events
                    .TakeWhile(e => Holder120.a(e) <= cutoff).ToArray();
            }

            var data = Holder22.a(events).Select(CleanDataService.CleanData);

            return Holder23.a(data
                .Select(dataPart => dataPart)
                .SelectMany(dataPart =>
                    GetTimelinePart(dataPart, minPlaceDistance, minTimeOnPlace ?? TimeSpan.FromMinutes(ConstantPool.GetDouble(7)),
                        knownPlaces, minAccuracy))
                .ToArray());
        }

        protected static (PositionInterval[] positionIntervals, PositionPoint[] positionPoints) GetPositionIntervals(ILocationEvent[] events,
            double minPlaceDistance, TimeSpan minTimeOnPlace, double minAccuracy)
        {
            var clusterTime = TimeSpan.FromMinutes(ConstantPool.GetDouble(6));
            var onlyPositionEvents = events.OfType<PositionDetectionEvent>().ToArray();
            var activityIntervals = Holder25.a(events.OfType<ActivityDetectionEvent>().ToArray(), new PositionInterval[0]);
            Func<PositionInterval, PositionInterval, bool> intervalMatcher = (previous, current) =>
                Holder43.a(previous, TimeSpan.Zero) == Holder43.a(current, TimeSpan.Zero);

            var positionPoints = Holder26.a(Holder05.a(onlyPositionEvents), activityIntervals,
                minTimeOnPlace, minAccuracy);

            var positionIntervals = Holder30.a(
                Holder29.a(Holder28.a(Holder27.a(positionPoints, clusterTime), minPlaceDistance, minPlaceDistance)),
                (previous, current, rest) => intervalMatcher(previous, current));

            return (positionIntervals, positionPoints);
        }

        protected static ActivityInterval[] GetActivityIntervals(ILocationEvent[] events,
            PositionInterval[] positionIntervals,
            PositionPoint[] positionPoints,
            double minPlaceDistance, TimeSpan minTimeOnPlace)
        {
            ActivityInterval[] intervals;

            if (positionIntervals.Length > ConstantPool.GetInt32(13))
                Holder24.a(positionIntervals[ConstantPool.GetInt32(13)], default(TimeSpan?));

            var maxGap = TimeSpan.FromMinutes(ConstantPool.GetDouble(16));

            var onlyActivityDetectionEvents = events.OfType<ActivityDetectionEvent>().ToArray();
            intervals = Holder25.a(onlyActivityDetectionEvents, positionIntervals);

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
                intervals = Holder49.a(intervals, (previous, next) =>
                    Holder34.a(previous) < TimeSpan.FromSeconds(ConstantPool.GetDouble(5)));
                intervals = Holder49.a(intervals, IsCloseInTime);
                intervals = Holder50.a(intervals, IsContinuousWithActivities);
            }

            void RefinePositionIntervals()
            {
                intervals = Holder53.a(intervals, positionIntervals, positionPoints);
                intervals = Holder49.a(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = Holder55.a(Holder54.a(intervals), positionIntervals);
                intervals = Holder49.a(intervals, (previous, next) =>
                    selectStillActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = Holder49.a(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
            }

            void MergeShortGaps()
            {
                intervals = Holder56.a(intervals, positionIntervals, positionPoints, maxGap);
                intervals = Holder57.a(intervals, positionIntervals, positionPoints, minTimeOnPlace);
                intervals = Holder49.a(intervals, (previous, next) =>
                    selectStillActivity(previous) && selectSameActivity(previous, next, ConstantPool.GetInt32(14)));
                intervals = Holder56.a(intervals, positionIntervals, positionPoints, maxGap);
            }

            void RemoveShortActivities()
            {
                intervals = Holder50.a(intervals, IsCloseWithin);
                intervals = Holder58.a(intervals, ConstantPool.GetInt32(15), minTimeOnPlace);
                intervals = Holder50.a(intervals, HasStillSegment);
                intervals = Holder56.a(intervals, positionIntervals, positionPoints, maxGap);
                intervals = Holder49.a(intervals, IsCloseToPrevious);
                intervals = Holder50.a(intervals, IsMergeableGap);
            }

            void FilterEmptyIntervals()
            {
                intervals = Holder50.a(intervals, (previous, next, following) =>
                    Holder39.a(previous, next, following, TimeSpan.FromMinutes(ConstantPool.GetDouble(7))));
                intervals = Holder60.a(intervals, positionIntervals, positionPoints, false);
                intervals = Holder56.a(intervals, positionIntervals, positionPoints, maxGap);
                intervals = Holder49.a(intervals, (previous, next) =>
                    selectMovementActivity(previous) && selectSameActivity(previous, next, 0));
                intervals = intervals.Where(interval => Holder40.a(interval) != default(ActivityType)).ToArray();
            }

            bool IsCloseInTime(ActivityInterval previous, ActivityInterval next)
            {
                if (!selectMovementActivity(previous) ||
                    !selectSameActivity(previous, next, ConstantPool.GetInt32(12)))
                {
                    return false;
                }
                return Holder51.a(next) - Holder52.a(previous) < maxGap;
            }

            bool IsContinuousWithActivities(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                return following.FirstOrDefault(candidate =>
                    selectStillActivity(previous) &&
                    selectSameActivity(previous, candidate, ConstantPool.GetInt32(12)) &&
                    Holder51.a(candidate) - Holder52.a(previous) < minTimeOnPlace) != null;
            }

            bool IsCloseWithin(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                return HasMovementSegment(previous, next, following, minTimeOnPlace);
            }

            bool IsMergeableGap(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                return Holder59.a(previous, next, following, minTimeOnPlace);
            }

            bool IsCloseToPrevious(ActivityInterval previous, ActivityInterval next)
            {
                return IsSameActivityAtInterval(previous, next, ConstantPool.GetInt32(15));
            }

            bool IsSameActivityAtInterval(ActivityInterval previous, ActivityInterval next, int duration)
            {
                var previousInterval = Holder61.a(previous);
                var nextInterval = Holder61.a(next);
                Holder62.a(previousInterval, positionIntervals, positionPoints);
                Holder62.a(nextInterval, positionIntervals, positionPoints);
                if (!selectStillActivity(previousInterval))
                {
                    return false;
                }
                return selectSameActivity(previousInterval, nextInterval, duration);
            }

            bool HasStillSegment(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following)
            {
                if (!selectStillActivity(previous))
                {
                    return false;
                }

                var opens = following
                    .TakeWhile(interval => Holder41.a(Holder35.a(interval), ActivityType.Still, ConstantPool.GetDouble(17)))
                    .ToArray();
                if (!opens.Any())
                {
                    return false;
                }

                var from = Holder51.a(opens.First());
                var to = Holder52.a(opens.Last());
                if (to - from < minTimeOnPlace)
                {
                    return false;
                }

                var place = Holder63.a(positionPoints
                    .Where(point => Holder44.a(point) >= from && Holder44.a(point) <= to)
                    .ToArray());
                if (place == null || Holder64.a(place) > ConstantPool.GetDouble(18))
                {
                    return false;
                }

                foreach (var interval in opens)
                {
                    interval.ProbableActivities = new[]
                        {new ProbableActivity {ActivityType = ActivityType.Still, Value = ConstantPool.GetInt32(12)}};
                }

                return true;
            }

            bool HasMovementSegment(ActivityInterval previous, ActivityInterval next, IEnumerable<ActivityInterval> following, TimeSpan timeLimit)
            {
                if (!selectStillActivity(previous)) return false;
                if (!selectMovementActivity(next)) return false;

                var movement = following.TakeWhile(interval => selectMovementActivity(interval)).ToArray();

                var nextStill = following
                    .Skip(movement.Length)
                    .Take(1)
                    .SingleOrDefault(interval => Holder40.a(interval) == ActivityType.Still);
                if (nextStill == null)
                {
                    return false;
                }

                if (Holder51.a(nextStill) - Holder52.a(previous) >= timeLimit)
                {
                    return false;
                }

                var place = Holder65.a(Holder51.a(previous), Holder52.a(nextStill), positionPoints);
                if (place != null && Holder64.a(place) > minPlaceDistance)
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

            var positionEvents = positionPoints.Select(point =>
                    new PositionDetectionEvent(Holder44.a(point), Holder45.a(point), Holder46.a(point)))
                .ToArray();

            var timelines = Holder31.a(activityIntervals, positionEvents);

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
                            return path.WithPoints(Holder47.a(Holder18.a(path).ToArray()));
                        default:
                            return t;
                    }
                })
                .ToArray();

            timelines = Holder32.a(timelines);
            Holder33.a(timelines.OfType<TimelinePlace>().ToArray(), knownPlaces);

            return timelines;
        }

        internal static bool AreSameActivityIntervals(ActivityInterval first, ActivityInterval last,
            IEnumerable<ActivityInterval> intervals, TimeSpan maxDuration)
        {
            var middle = intervals.Skip(1).Take(1).SingleOrDefault();

            if (!selectMovementActivity(first))
                return false;

            if (!selectMovementActivity(last))
                return false;

            if (Holder34.a(first) <= maxDuration)
                return true;

            if (Holder34.a(last) > maxDuration)
                return false;

            if (middle == null)
                return true;

            if (!selectMovementActivity(middle))
                return true;

            if (Holder36.a(Holder35.a(first), Holder35.a(middle), Holder35.a(last)))
                return false;

            return true;
        }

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

            if (new TimeSpan(stillIntervals.Sum(interval => Holder34.a(interval).Ticks)) >= minTimeOnStill)
                return false;

            foreach (var interval in stillIntervals)
            {
                interval.ProbableActivities = Holder37.a(Holder35.a(interval),
                    probableActivity => Holder42.a(probableActivity) != ActivityType.Still);
            }

            return true;
        }
    }
}
