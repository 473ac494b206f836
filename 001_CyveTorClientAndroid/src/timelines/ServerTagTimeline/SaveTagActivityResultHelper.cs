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
                entities: activityResult.AsServerTagActivities(fromTime, toTime).ToArray(),
                fromTime: fromTime,
                toTime: toTime
            );
        }

        public static ServerTagActivity[] AsServerTagActivities(this SaveTagActivityResult activityResult, DateTime fromTime, DateTime toTime)
        {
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
                    entryId: activity.Activity.ActivityId,
                    startTime: activity.StartTime,
                    endTime: activity.EndTime,
                    visibleStartTime: activity.VisibleStartTime,
                    visibleEndTime: activity.VisibleEndTime,
                    visibleDuration: activity.EndTime.GetDuration(offset),
                    description: activity.Activity.Notes,
                    label: $"{TagUtil.GetColor(activity.GroupList.Color, activity.GroupList.GroupIds.Select(x => activityResult.ActivitiesAfterUpdate.Groups[x]).ToArray(), reportGroup => reportGroup.Color, reportGroup => reportGroup.SkipColor)}, {activity.GroupList.Name}"
                ))
                .SelectMany(x => x.SplitActivityByDay())
                .ToArray();
        }
    }
}
