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
}
