namespace Shared.Storage.Reporting.ActivityReport
{
    using System;
    using System.Collections.Generic;

    using Shared.Storage.Timelines.ChangeLogs;

    public class ActivityReportActivity
    {
        public int ActivityId { get; set; }
        public RandomSequence CurrentChangeId { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
        public bool? IsActive { get; set; }
        public int GroupId { get; set; }
        public int? GroupListId { get; set; }

        /// <summary>The key of the activity's group (or group list).</summary>
        public string Key { get; set; }

        public string GroupType { get; set; }
        public string Color { get; set; }

        /// <summary>The values of the activity and of its group; the activity's win.</summary>
        public IDictionary<string, object> Other { get; set; }

        /// <summary>The activity's own values.</summary>
        public EntityValues Values { get; set; }
    }
}
