namespace Shared.Storage.Databases.Sql.Timelines
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;

    /// <summary>
    /// The store of timelines and their change logs.
    /// </summary>
    public interface ITimelineDatabase
    {
        Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken);

        Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken);

        Task<Timeline> CreateTimelineAsync(CreateTimeline createTimeline, CancellationToken cancellationToken);

        Task DeleteTimelineAsync(string timelineKey, CancellationToken cancellationToken);

        /// <summary>Appends changes: private ones wait for the server's master, public ones are committed.</summary>
        Task<Timeline> AddChangesAsync(string timelineKey, Change[] changes, bool isPrivate, IReadOnlyDictionary<string, string> propertyUpdates, CancellationToken cancellationToken);

        Task<Timeline> SetPropertiesAsync(string timelineKey, IReadOnlyDictionary<string, string> propertyUpdates, CancellationToken cancellationToken);

        /// <summary>The changes in the order they were added; only the private ones when privateOnly.</summary>
        Task<Change[]> GetChangesAsync(string timelineKey, bool privateOnly, CancellationToken cancellationToken);

        /// <summary>Private changes the master has taken: from now on they have the ids it gave them.</summary>
        Task<Timeline> CommitChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken);
    }
}
