/*
 * Splits an activity into one copy per calendar day its display span touches, with each copy's
 * times clipped to that day. The three overloads have identical bodies and differ only in activity
 * type.
 */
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
            // The loop runs from the start's midnight through the end's midnight inclusive. For
            // example, 22:00 Monday to 02:00 Tuesday yields Monday 22:00–Tuesday 00:00 and then
            // Tuesday 00:00–02:00.
            for (var day = activity.DisplayStartTime.Date; day <= activity.DisplayEndTime.Date; day = day.AddDays(1))
            {
                var start = activity.DisplayStartTime < day ? day : activity.DisplayStartTime;
                var end = activity.DisplayEndTime > day.AddDays(1) ? day.AddDays(1) : activity.DisplayEndTime;

                // An activity ending exactly at midnight makes the final day's slice zero-length,
                // so it is skipped. For example, an end of Tuesday 00:00 gives start = end =
                // Tuesday 00:00. A zero-length activity therefore yields nothing.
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
            for (var day = activity.DisplayStartTime.Date; day <= activity.DisplayEndTime.Date; day = day.AddDays(1))
            {
                // Clipping works as in the first overload.
                var start = activity.DisplayStartTime < day ? day : activity.DisplayStartTime;
                var end = activity.DisplayEndTime > day.AddDays(1) ? day.AddDays(1) : activity.DisplayEndTime;

                if (end.Equals(start))
                {
                    continue;
                }

                yield return activity.WithUpdatedDisplayTimes(start, end);
            }
        }

        public static IEnumerable<CallHistoryActivity> SplitActivityByDay(this CallHistoryActivity activity)
        {
            for (var day = activity.DisplayStartTime.Date; day <= activity.DisplayEndTime.Date; day = day.AddDays(1))
            {
                // Same day clipping and zero-length skip as above.
                var start = activity.DisplayStartTime < day ? day : activity.DisplayStartTime;
                var end = activity.DisplayEndTime > day.AddDays(1) ? day.AddDays(1) : activity.DisplayEndTime;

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
