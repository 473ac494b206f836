/*
 * Turns time-ordered activity intervals and time-ordered position events into timeline parts: a
 * place for each still interval and a path for every other type. GetTimeline walks both arrays
 * together and collects the positions that fall inside the current interval in a shared build
 * state. It hands each batch to AddTimelineParts, which builds the part and either appends it or
 * merges it into the previous part. Places take their representative point from GetBestPosition.
 * The pending batch is reset after every call, so each position goes into at most one built part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places.Activity
{
    public class PlacesFromActivitiesService
    {
        /// <summary>
        /// Segments position points on groups by activity intervals and creates a place or a path for each group.
        /// </summary>
        public static ITimelinePart[] GetTimeline(ActivityInterval[] activities, PositionDetectionEvent[] positions)
        {
            // The state is a struct passed by ref to AddTimelineParts, so the reset of
            // PendingPositions made there is seen by this loop.
            var state = new TimelineBuildState
            {
                Activities = activities,
                Index = 0,
                PendingPositions = new List<PositionDetectionEvent>(),
                Parts = new List<ITimelinePart>()
            };

            // Index into positions; this two-pointer walk only groups correctly when both arrays
            // are in time order, and it stops as soon as either array runs out, so activities
            // after the last position get no part.
            int placePosition = 0;

            // go through all activities
            while (state.Index < activities.Length && placePosition < positions.Length)
            {
                // does position time belongs to this activity interval?
                if (positions[placePosition].UtcTimestamp < activities[state.Index].Start)
                {
                    // A position before the current interval is skipped, but the current activity
                    // is still flushed without moving the index; with nothing pending this builds
                    // an empty part that is merged into the last part, or added when it is a path
                    // following a place.
                    AddTimelineParts(ref state);
                    placePosition += 1;
                }
                else if (positions[placePosition].UtcTimestamp > activities[state.Index].End)
                {
                    // if not try to create new place or path
                    AddTimelineParts(ref state);
                    // The walk moves to the next activity only after this interval's batch is
                    // flushed, and the same position is then tested against the new interval.
                    state.Index += 1;
                }
                else
                {
                    // Start and End are both inclusive here.
                    state.PendingPositions.Add(positions[placePosition]);
                    placePosition += 1;
                }
            }

            // if there are positions left for the current activity interval
            if (state.PendingPositions.Any() &&
                (state.Index < activities.Length))
            {
                // The loop can end with positions still pending for the open interval, and without
                // this flush they would be lost.
                AddTimelineParts(ref state);
            }

            return state.Parts.ToArray();
        }

        /// <summary>
        /// Builds a part from the current activity and the pending batch, then decides whether to
        /// merge it into the last part: an empty batch merges unless a path would follow a place,
        /// and a non-empty one merges only when both parts are the same concrete type. Example: a
        /// place followed by an empty still interval is merged into that place, while a place
        /// followed by an empty walking interval adds a new empty path.
        /// </summary>
        private static void AddTimelineParts(ref TimelineBuildState state)
        {
            // The finally block resets the batch even if building or merging throws.
            try
            {
                var activityType = state.Activities[state.Index].
                    ActivityType;

                ITimelinePart timelinePart = activityType == ActivityType.Still
                    ? CreatePlace(state.Activities[state.Index], state.PendingPositions)
                    : CreatePath(state.Activities[state.Index], state.PendingPositions);

                var lastPart = state.Parts.LastOrDefault();

                bool merge = false;

                if (!state.PendingPositions.Any())
                {
                    merge = true;
                    if (lastPart is TimelinePlace && timelinePart is TimelinePath)
                    {
                        merge = false;
                    }
                }
                else
                {
                    if (lastPart != null)
                    {
                        if (lastPart.GetType() == timelinePart.GetType())
                        {
                            merge = true;
                        }
                    }
                }

                if (merge)
                {
                    // When there is no previous part, a part marked for merging is dropped rather
                    // than added.
                    if (lastPart != null)
                    {
                        state.Parts.Remove(lastPart);
                        state.Parts.Add(TimelinePartsExtensions.MergeTimelineParts(lastPart, timelinePart));
                    }
                }
                else
                {
                    state.Parts.Add(timelinePart);
                }
            }
            finally
            {
                // empty list of position events because they should be in one place and only one place
                state.PendingPositions = new List<PositionDetectionEvent>();
            }
        }
        /// <summary>
        /// The center point comes from GetBestPosition, while the time span is the activity's, not
        /// that of the positions.
        /// </summary>
        private static ITimelinePart CreatePlace(ActivityInterval activity, List<PositionDetectionEvent> positions)
        {
            return new TimelinePlace(
                GetBestPosition(positions.ToArray()),
                positions.ToArray(),
                activity.Start,
                activity.End);
        }
        private static ITimelinePart CreatePath(ActivityInterval activity, List<PositionDetectionEvent> positions)
        {
            return new TimelinePath(
                activity.ActivityType,
                activity.Start,
                activity.End,
                positions.ToArray());
        }

        /// <summary>
        /// Returns event with accuracy under 18 that is nearest to all positions in it's interval.
        /// If there was no single position with accuracy under 18 it returns event with most accurate single position.
        /// </summary>
        public static PositionDetectionEvent GetBestPosition(PositionDetectionEvent[] positions)
        {
            (PositionDetectionEvent bestPosition, double totalDistance)? bestPositionCandidate = null;
            // Only positions with accuracy under 18 are candidates, but each candidate's score
            // sums its distance to every position, inaccurate ones included. Example on a line:
            // with A at 0, B at 10 and an inaccurate C at 12, A scores 22 and B scores 12, so B
            // wins.
            foreach (var position in positions.Where(x => x.Accuracy < 18))
            {
                var totalDistance = positions.
                    Sum(c => position.Location.DistanceTo(c.Location));

                if (bestPositionCandidate == null)
                {
                    bestPositionCandidate = (position, totalDistance);
                    continue;
                }

                // On a tie the earlier candidate is kept.
                if (totalDistance >= bestPositionCandidate.Value.totalDistance) continue;

                bestPositionCandidate = (position, totalDistance);
            }

            if (bestPositionCandidate == null)
            {
                // OrderBy is stable, so the first of equally accurate positions wins; an empty
                // array yields the default value.
                return positions.OrderBy(c => c.Accuracy).FirstOrDefault();
            }

            return bestPositionCandidate.Value.bestPosition;
        }

        private struct TimelineBuildState
        {
            public ActivityInterval[] Activities;
            public int Index;
            public List<PositionDetectionEvent> PendingPositions;
            public List<ITimelinePart> Parts;
        }
    }
}
