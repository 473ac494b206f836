namespace Shared.Storage.Reporting.ActivityReport.ActivityReader
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Reporting;
    using Shared.Storage.Timelines;

    /// <summary>
    /// Reads the activities of a timeline's report that overlap a period (times without a kind are local), once the
    /// report has caught up with the timeline as it was given.
    /// </summary>
    public class ActivityReader : IActivityReader
    {
        private static readonly TimeSpan ReportTimeout = TimeSpan.FromSeconds(5);

        private readonly ReportService _reportService;

        public ActivityReader(ReportService reportService)
        {
            _reportService = reportService;
        }

        public async Task<ActivityReaderResult> GetActivitiesAsync(Timeline timeline, DateTime from, DateTime to, bool includeAllGroups, CancellationToken cancellationToken)
        {
            var report = await _reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey, timeline.GetLastChangeId()?.Sequence ?? 0, ReportTimeout, cancellationToken).ConfigureAwait(false);
            if (report == null)
            {
                return new ActivityReaderResult();
            }

            DateTimeOffset start = from, end = to;
            var activities = report.Activities.Values.Where(a => a.StartTime < end && a.EndTime > start).OrderBy(a => a.StartTime).ToArray();
            var groupLists = activities.Where(a => a.GroupListId.HasValue && report.GroupLists.ContainsKey(a.GroupListId.Value))
                .Select(a => report.GroupLists[a.GroupListId.Value]).Distinct().ToDictionary(l => l.GroupListId);
            var groupIds = activities.Select(a => a.GroupId).Concat(groupLists.Values.SelectMany(l => l.GroupIds));
            var groups = includeAllGroups ? report.Groups.Values : groupIds.Where(report.Groups.ContainsKey).Distinct().Select(id => report.Groups[id]);
            return new ActivityReaderResult
            {
                Activities = activities.ToDictionary(a => a.ActivityId),
                Groups = groups.ToDictionary(g => g.GroupId),
                GroupLists = groupLists
            };
        }
    }
}
