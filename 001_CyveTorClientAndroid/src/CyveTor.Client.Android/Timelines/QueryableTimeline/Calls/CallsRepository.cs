using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Provider;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using Shared.Storage;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Reporting.ActivityReport.ActivityReader;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Calls
{
    public partial class CallsRepository : IActivityEntityRepository<CallHistoryActivity>
    {
        private readonly IActivityReader _activityReader;
        private readonly ITimelineService _timelineService;
        private readonly TimelineProvider _timelineProvider;
        private readonly ReportService _reportService;

        public CallsRepository(
            IActivityReader activityReader,
            ITimelineService timelineService,
            TimelineProvider timelineProvider,
            ReportService reportService)
        {
            _activityReader = activityReader;
            _timelineService = timelineService;
            _timelineProvider = timelineProvider;
            _reportService = reportService;
        }

        public async Task<CallHistoryActivity[]> GetActivitiesAsync(
            DateTime fromDate, 
            DateTime toDate, 
            CancellationToken cancellationToken)
        {
            // The current offset is used for every call, not the offset in effect when each call
            // took place.
            var utcOffset = Clock.Now().Offset;
            // Without a timeline key, or with a key whose timeline is not found, the method throws
            // instead of returning an empty array.
            var timeline = _timelineProvider.PhoneCallsTimeline?.TimelineKey == null
                ? null
                : await _timelineService.GetTimelineAsync(_timelineProvider.PhoneCallsTimeline?.TimelineKey, CancellationToken.None).ConfigureAwait(false);
            if (timeline == null)
            {
                throw new ArgumentException("Call history not found");
            }
            // Waits up to four seconds for the report at the timeline's latest change sequence, or
            // at 0 when there is no change.
            var report =
                await _reportService
                    .WaitForReportAsync(
                        ReportNames.Get<ActivityReportGenerator>(),
                        timeline.PublishKey,
                        timeline.GetLastChangeId()?.Sequence ?? 0,
                        TimeSpan.FromSeconds(4),
                        cancellationToken)
                    .ConfigureAwait(false);
            
            // A null report gives an empty result. Once the read starts, it ignores the caller's
            // token.
            var result = report != null
                ? await _activityReader
                    .GetActivitiesAsync(
                        timeline,
                        fromDate,
                        toDate,
                        false,
                        CancellationToken.None)
                    .ConfigureAwait(false)
                : new ActivityReaderResult();

            // Each activity needs a group with the same GroupId. FirstOrDefault gives null
            // otherwise, and GetCallNumber reads Key from it. The pieces are sorted after the
            // split by day.
            return result.Activities.Values
                .Select(x => (Activity: x, Group: result.Groups.Values.FirstOrDefault(group => group.GroupId == x.GroupId)))
                .Select(x => new CallHistoryActivity(
                    x.Activity.ActivityId,
                    x.Activity.GroupId,
                    x.Activity.StartTime,
                    x.Activity.EndTime,
                    x.Activity.StartTime.ToOffset(utcOffset),
                    x.Activity.EndTime.ToOffset(utcOffset),
                    x.Activity.Name,
                    GetCallType(x.Activity),
                    GetCallNumber(x.Group),
                    GetContactName(x.Group),
                    $"#{x.Activity.Color}"))
                .SelectMany(ActivityEntityHelper.SplitActivityByDay)
                .OrderBy(activity => activity.DisplayStartTime)
                .ToArray();
        }

        public string GetCallNumber(ReportGroup group)
        {
            return group.Key;
        }

        public string GetContactName(ReportGroup group)
        {
            var number = GetCallNumber(group);
            // For example, the name "Home (1234)" with key "1234" gives "Home". A name without
            // that suffix is returned unchanged.
            return group.Name.Replace($" ({number})", string.Empty);
        }
    }
}
