using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;
using ActivityInterval = CyveTor.Places.Models.ActivityInterval;

namespace CyveTor.Places.Activity {
    public class ActivityIntervals {
        public static ActivityInterval[] GetActivityIntervals(ActivityDetectionEvent[] activityData,
                                                              PositionInterval[] positionIntervals) {
            IntervalBuilder data = new IntervalBuilder {
                Intervals = new List<ActivityInterval>(),
                PreviousEvent = null
            };

            foreach (ActivityDetectionEvent activity in activityData) {
                if (data.PreviousEvent != null) {
                    AddActivity(activity, ref data);
                }

                data.PreviousEvent = activity;
            }

            if (data.PreviousEvent != null) {
                PositionInterval lastPositionInterval = positionIntervals.LastOrDefault();
                if (lastPositionInterval != null
                    && lastPositionInterval.End > data.PreviousEvent.UtcTimestamp) {
                    DateTime start = lastPositionInterval.End;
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

        private static void AddActivity(ActivityDetectionEvent previousHippoActivity,
                                        ref IntervalBuilder data) {
            List<ActivityInterval> points = data.Intervals;
            ActivityInterval interval = new ActivityInterval {
                Start = data.PreviousEvent.UtcTimestamp,
                End = previousHippoActivity.UtcTimestamp
            };
            ActivityInterval currentInterval = interval;
            ProbableActivity[] array = previousHippoActivity.ProbableActivities
                                                            .GroupBy(
                                                                 x => x.ActivityType,
                                                                 x => x.Value)
                                                            .Select(
                                                                 x => new ProbableActivity {
                                                                     ActivityType = x.Key,
                                                                     Value = x.Max()
                                                                 })
                                                            .ToArray();
            currentInterval.ProbableActivities = array.Where(x => x.ActivityType != CyveTor.Places.Models.ActivityType.Unknown).ToArray();
            points.Add(interval);
        }
    }
}
