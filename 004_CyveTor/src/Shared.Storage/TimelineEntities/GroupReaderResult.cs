namespace Shared.Storage.TimelineEntities
{
    using System.Collections.Generic;

    using Shared.Storage.Reporting;

    public class GroupReaderResult
    {
        public GroupReaderResult(IDictionary<int, ReportGroup> groups)
        {
            Groups = groups;
        }

        public IDictionary<int, ReportGroup> Groups { get; }
    }
}
