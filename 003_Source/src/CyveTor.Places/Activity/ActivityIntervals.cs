/*
 * Cuts a stream of activity detection events into consecutive time intervals. Each event after the
 * first closes an interval that starts at the previous event's timestamp and carries the closing
 * event's probabilities, so n events give n-1 intervals. A private builder struct holds the
 * growing list and the previous event during the loop. If the last position interval ends after
 * the final event, one extra Still interval covers that gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places.Activity {
    public class ActivityIntervals {
        public static ActivityInterval[] GetActivityIntervals(ActivityDetectionEvent[] activityData,
                                                              PositionInterval[] positionIntervals) {
            IntervalBuilder data = new IntervalBuilder {
                Intervals = new List<ActivityInterval>(),
                PreviousEvent = null
            };

            // The first event only becomes PreviousEvent, so an empty or single-event array
            // produces no intervals.
            foreach (ActivityDetectionEvent activity in activityData) {
                if (data.PreviousEvent != null) {
                    AddActivity(activity, ref data);
                }

                data.PreviousEvent = activity;
            }

            if (data.PreviousEvent != null) {
                // Only the last position interval is read. An empty array gives null, and then no
                // tail interval is added.
                PositionInterval lastPositionInterval = positionIntervals.LastOrDefault();
                if (lastPositionInterval != null
                    && lastPositionInterval.End > data.PreviousEvent.UtcTimestamp) {
                    DateTime start = lastPositionInterval.End;
                    // The synthetic event is stamped at the position end, so the added interval
                    // runs from the last real event to that end.
                    AddActivity(new ActivityDetectionEvent(
                                    start,
                                    new[] {
                                        new Tuple<string, int>(ActivityType.Still.ToString(), 100)
                                    }),
                                ref data);
                }
            }

            return data.Intervals.ToArray();
        }

        private struct IntervalBuilder {
            public List<ActivityInterval> Intervals;
            public ActivityDetectionEvent PreviousEvent;
        }

        private static void AddActivity(ActivityDetectionEvent activityEvent,
                                        ref IntervalBuilder data) {
            List<ActivityInterval> intervals = data.Intervals;
            ActivityInterval interval = new ActivityInterval {
                Start = data.PreviousEvent.UtcTimestamp,
                End = activityEvent.UtcTimestamp
            };
            // Entries of the same type are merged, keeping the largest value, and then Unknown is
            // removed. Example: A 40, A 70 and Unknown 20 become a single A 70, and an event with
            // only Unknown leaves an empty array.
            ProbableActivity[] probableActivities = activityEvent.ProbableActivities
                                                            .GroupBy(
                                                                 x => x.ActivityType,
                                                                 x => x.Value)
                                                            .Select(
                                                                 x => new ProbableActivity {
                                                                     ActivityType = x.Key,
                                                                     Value = x.Max()
                                                                 })
                                                            .ToArray();
            interval.ProbableActivities = probableActivities.Where(x => x.ActivityType != ActivityType.Unknown).ToArray();
            intervals.Add(interval);
        }
    }
}
