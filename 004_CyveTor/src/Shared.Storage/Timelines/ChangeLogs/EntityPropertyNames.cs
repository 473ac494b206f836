namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// The names of the values that the change logs of all timelines share.
    /// </summary>
    public static class EntityPropertyNames
    {
        /// <summary>The id of the group an activity belongs to.</summary>
        public const string Id = "GroupId";

        public const string Key = "GroupKey";
        public const string Name = "Name";
        public const string Notes = "Notes";
        public const string Color = "GroupColor";
        public const string SkipColor = "SkipGroupColor";
        public const string GroupListId = "GroupListId";
        public const string GroupIds = "GroupIds";
        public const string ReportGroupType = "ActivityReportGroupType";
        public const string ActivityTime = "ActivityTime";
        public const string Deleted = "Deleted";
    }
}
