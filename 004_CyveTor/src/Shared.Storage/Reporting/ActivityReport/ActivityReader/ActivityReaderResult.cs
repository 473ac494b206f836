namespace Shared.Storage.Reporting.ActivityReport.ActivityReader
{
    using System.Collections.Generic;

    using Shared.Storage.Reporting;

    /// <summary>
    /// Activities of a period, ordered by start, with the groups and group lists they refer to.
    /// </summary>
    public class ActivityReaderResult
    {
        public IDictionary<int, ActivityReportActivity> Activities { get; set; } = new Dictionary<int, ActivityReportActivity>();

        public IDictionary<int, ReportGroup> Groups { get; set; } = new Dictionary<int, ReportGroup>();

        public IDictionary<int, ReportGroupList> GroupLists { get; set; } = new Dictionary<int, ReportGroupList>();
    }
}
