/*
 * Turns a SaveTagActivityResult into ServerTagActivity values for a time window, either as an
 * array or wrapped in an EntityResultInterval that carries the window bounds. GetTagResultInterval
 * calls AsServerTagActivities. That method looks up each activity's group list and groups, clips
 * its start and end to the window in the current clock offset, builds a colour string, and splits
 * every result by day.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Tags;
using CyveTor.Client.Android.Stopwatch.Events;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Tagging;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public static class SaveTagActivityResultHelper
    {
        public static EntityResultInterval<ServerTagActivity> GetTagResultInterval
            (this SaveTagActivityResult activityResult, DateTime fromTime, DateTime toTime)
        {
            return new EntityResultInterval<ServerTagActivity>
            (
                activityResult.AsServerTagActivities(fromTime, toTime).ToArray(),
                fromTime,
                toTime
            );
        }

        public static ServerTagActivity[] AsServerTagActivities(this SaveTagActivityResult activityResult, DateTime fromTime, DateTime toTime)
        {
            // The offset is read once, so all visible times produced by one call share it.
            var offset = Clock.Now().Offset;

            return activityResult.ActivitiesAfterUpdate.Activities.Values
                .Select(act => new
                {
                    GroupList = activityResult.ActivitiesAfterUpdate.GroupLists[act.GroupListId!.Value],
                    Activity = act,
                    act.StartTime,
                    act.EndTime,
                    VisibleStartTime = (act.StartTime < fromTime ? (DateTimeOffset) fromTime : act.StartTime).ToOffset(offset),
                    VisibleEndTime = (act.EndTime > toTime ? (DateTimeOffset) toTime : act.EndTime).ToOffset(offset),
                }).Select(activity => new ServerTagActivity
                (
                    activity.Activity.ActivityId,
                    activity.StartTime,
                    activity.EndTime,
                    activity.VisibleStartTime,
                    activity.VisibleEndTime,
                    activity.GroupList.Name,
                    activity.Activity.Notes,
                    $"#{TagUtil.GetColor(activity.GroupList.Color, activity.GroupList.GroupIds.Select(x => activityResult.ActivitiesAfterUpdate.Groups[x]).ToArray(), reportGroup => reportGroup.Color, reportGroup => reportGroup.SkipColor)}"
                ))
                .SelectMany(x => x.SplitActivityByDay())
                .ToArray();
        }
    }
}
