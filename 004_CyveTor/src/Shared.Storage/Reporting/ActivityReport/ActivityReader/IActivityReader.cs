namespace Shared.Storage.Reporting.ActivityReport.ActivityReader
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Timelines;

    public interface IActivityReader
    {
        Task<ActivityReaderResult> GetActivitiesAsync(Timeline timeline, DateTime from, DateTime to, bool includeAllGroups, CancellationToken cancellationToken);
    }
}
