namespace Shared.Storage.Reporting.ActivityReport
{
    using System.Collections.Generic;

    using Shared.Storage.Reporting;

    /// <summary>
    /// The activity report of a timeline: its groups, group lists and activities as its changes left them,
    /// up to the change at SubscriptionPosition.
    /// </summary>
    public class Report
    {
        public string PublishKey { get; set; }
        public long SubscriptionPosition { get; set; }
        public Dictionary<int, ReportGroup> Groups { get; } = new Dictionary<int, ReportGroup>();
        public Dictionary<int, ReportGroupList> GroupLists { get; } = new Dictionary<int, ReportGroupList>();
        public Dictionary<int, ActivityReportActivity> Activities { get; } = new Dictionary<int, ActivityReportActivity>();
    }
}
