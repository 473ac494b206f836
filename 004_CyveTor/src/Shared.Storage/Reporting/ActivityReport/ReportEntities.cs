namespace Shared.Storage.Reporting
{
    using System.Collections.Generic;

    public class ReportGroup
    {
        public int GroupId { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool? SkipColor { get; set; }

        /// <summary>How the report shows the group's activities, such as "g:lat-lng" for places.</summary>
        public string GroupType { get; set; }

        /// <summary>The group type id the group was written with.</summary>
        public byte ReportGroupType { get; set; }

        public Dictionary<string, object> Other { get; set; }
    }

    public class ReportGroupList
    {
        public int GroupListId { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int[] GroupIds { get; set; }
        public byte ReportGroupType { get; set; }
    }
}

namespace Shared.Storage.Reporting.ActivityReport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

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

    /// <summary>
    /// Turns the values of timeline entities into report entities.
    /// </summary>
    public static class ActivityReportEntityTranslator
    {
        public const string GroupTypeId = "GroupTypeId";

        public static ActivityReportActivity CreateActivity(RandomSequence changeId, int entityId, EntityValues values)
        {
            var interval = values.GetActivityTimeInterval();
            return new ActivityReportActivity
            {
                ActivityId = entityId,
                CurrentChangeId = changeId,
                Name = values.GetValue<string>(EntityPropertyNames.Name),
                Notes = values.GetValue<string>(EntityPropertyNames.Notes),
                StartTime = interval?.Start ?? default(DateTimeOffset),
                EndTime = interval?.End ?? default(DateTimeOffset),
                IsActive = true,
                GroupId = values.GetValueOrDefault(EntityPropertyNames.Id, 0),
                GroupListId = values.GetValueOrDefault<int?>(EntityPropertyNames.GroupListId, null),
                Other = values.Values.ToDictionary(v => v.Key, v => v.Value),
                Values = values
            };
        }

        public static ReportGroup CreateGroup(int entityId, EntityValues values)
        {
            return new ReportGroup
            {
                GroupId = entityId,
                Key = values.GetValue<string>(EntityPropertyNames.Key),
                Name = values.GetValue<string>(EntityPropertyNames.Name),
                Color = values.GetValue<string>(EntityPropertyNames.Color),
                SkipColor = values.GetValueOrDefault<bool?>(EntityPropertyNames.SkipColor, null),
                GroupType = values.GetValue<string>(EntityPropertyNames.ReportGroupType),
                ReportGroupType = byte.TryParse(values.GetValue<string>(GroupTypeId), out var type) ? type : (byte)0,
                Other = values.Values.ToDictionary(v => v.Key, v => v.Value)
            };
        }

        public static ReportGroupList CreateGroupList(int entityId, EntityValues values)
        {
            return new ReportGroupList
            {
                GroupListId = entityId,
                Key = values.GetValue<string>(EntityPropertyNames.Key),
                Name = values.GetValue<string>(EntityPropertyNames.Name),
                Color = values.GetValue<string>(EntityPropertyNames.Color),
                GroupIds = values.GetArrayOrDefault(EntityPropertyNames.GroupIds, new int[0])
            };
        }
    }
}
