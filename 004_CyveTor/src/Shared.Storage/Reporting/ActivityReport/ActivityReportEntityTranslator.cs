namespace Shared.Storage.Reporting.ActivityReport
{
    using System;
    using System.Linq;

    using Shared.Storage.Timelines.ChangeLogs;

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
