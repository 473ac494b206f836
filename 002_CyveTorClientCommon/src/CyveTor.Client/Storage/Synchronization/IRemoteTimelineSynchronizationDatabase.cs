using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.ServerCommunication.V3.Resources;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Storage.Synchronization
{
    /// <summary>
    /// The masters of one schema on the server.
    /// </summary>
    public interface IRemoteTimelineSynchronizationDatabase
    {
        Task<V3TimelineResource[]> GetTimelinesAsync(CancellationToken cancellationToken);

        Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken);

        Task<NewPublicChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence lastPublicChangeId, int maximumCount, CancellationToken cancellationToken);

        Task<TimelineSynchronizationState> CreateTimelineMasterAsync(string timelineKey, string timelineName, SchemaType schemaType, bool isShared, bool isChangeLog, CancellationToken cancellationToken);

        /// <summary>Gives the master the changes; answers with the public ids it gave them and its state after.</summary>
        Task<(IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> Committed, TimelineSynchronizationState State)> PushChangesAsync(string timelineKey, Change[] changes, CancellationToken cancellationToken);
    }
}
