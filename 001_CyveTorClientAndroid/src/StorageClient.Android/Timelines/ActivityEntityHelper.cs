using System;
using System.Collections.Generic;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;

namespace CyveTor.Client.Android.Timelines
{
    public static class ActivityEntityHelper
    {
        public static IEnumerable<ServerTagActivity> SplitActivityByDay(this ServerTagActivity activity)
        {
            for (var day = activity.Start.Date; day <= activity.End.Date; day = day.AddDays(1))
            {
                var start = activity.Start < day ? day : activity.Start;
                var end = activity.End > day.AddDays(1) ? day.AddDays(1) : activity.End;

                if (end.Equals(start))
                {
                    continue;
                }

                yield return
                    activity.WithUpdatedDisplayTimes(start, end);
            }
        }

        public static IEnumerable<LocationHistoryActivity> SplitActivityByDay(this LocationHistoryActivity activity)
        {
            for (var day = activity.Start.Date; day <= activity.End.Date; day = day.AddDays(1))
            {
                var start = activity.Start < day ? day : activity.Start;
                var end = activity.End > day.AddDays(1) ? day.AddDays(1) : activity.End;

                if (end.Equals(start))
                {
                    continue;
                }

                yield return activity.WithUpdatedDisplayTimes(start, end);
            }
        }

        public static IEnumerable<CallHistoryActivity> SplitActivityByDay(this CallHistoryActivity activity)
        {
            for (var day = activity.Start.Date; day <= activity.End.Date; day = day.AddDays(1))
            {
                var start = activity.Start < day ? day : activity.Start;
                var end = activity.End > day.AddDays(1) ? day.AddDays(1) : activity.End;

                if (end.Equals(start))
                {
                    continue;
                }

                yield return
                    activity.WithUpdatedDisplayTimes(start, end);
            }
        }
    }
}
