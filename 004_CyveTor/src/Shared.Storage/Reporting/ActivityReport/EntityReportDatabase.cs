namespace Shared.Storage.Reporting.ActivityReport
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Reporting;

    /// <summary>
    /// The groups and group lists of the reports, looked up by name or id.
    /// </summary>
    public class EntityReportDatabase
    {
        private readonly ActivityReportGenerator _generator;

        public EntityReportDatabase(ActivityReportGenerator generator)
        {
            _generator = generator;
        }

        public Task<Report> GetReportAsync(string publishKey, CancellationToken cancellationToken) => _generator.GetReportAsync(publishKey, cancellationToken);

        public async Task<ReportGroupList[]> GetGroupListsAsync(string publishKey, string[] names, CancellationToken cancellationToken)
        {
            var report = await GetReportAsync(publishKey, cancellationToken).ConfigureAwait(false);
            return report?.GroupLists.Values.Where(l => names.Contains(l.Name, StringComparer.OrdinalIgnoreCase)).ToArray() ?? new ReportGroupList[0];
        }

        public async Task<ReportGroup[]> GetGroupsAsync(string publishKey, string[] names, CancellationToken cancellationToken)
        {
            var report = await GetReportAsync(publishKey, cancellationToken).ConfigureAwait(false);
            return report?.Groups.Values.Where(g => names.Contains(g.Name, StringComparer.OrdinalIgnoreCase)).ToArray() ?? new ReportGroup[0];
        }

        public async Task<ReportGroup[]> GetGroupsAsync(string publishKey, int[] groupIds, CancellationToken cancellationToken)
        {
            var report = await GetReportAsync(publishKey, cancellationToken).ConfigureAwait(false);
            return groupIds.Where(id => report != null && report.Groups.ContainsKey(id)).Select(id => report.Groups[id]).ToArray();
        }
    }
}
