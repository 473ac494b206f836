namespace Shared.Storage.TimelineEntities
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Reporting;
    using Shared.Storage.Reporting.ActivityReport;
    using Shared.Storage.Timelines;

    /// <summary>
    /// Reads the groups of a timeline from its report.
    /// </summary>
    public class GroupReader
    {
        private readonly ReportService _reportService;

        public GroupReader(ReportService reportService)
        {
            _reportService = reportService;
        }

        /// <summary>The groups; when waitForReport, once the report has caught up with the timeline's last change.</summary>
        public async Task<GroupReaderResult> GetGroupsAsync(Timeline timeline, bool waitForReport, CancellationToken cancellationToken)
        {
            var report = await _reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey,
                waitForReport ? timeline.GetLastChangeId()?.Sequence ?? 0 : 0, System.TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
            return new GroupReaderResult(report?.Groups ?? new Dictionary<int, ReportGroup>());
        }
    }
}
