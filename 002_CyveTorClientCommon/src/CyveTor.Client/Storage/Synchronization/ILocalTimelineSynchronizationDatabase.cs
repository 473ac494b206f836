using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Storage.Synchronization
{
    /// <summary>
    /// The synchronized timelines of one schema on this device.
    /// </summary>
    public interface ILocalTimelineSynchronizationDatabase
    {
        SettingsServerTimeline ServerTimeline { get; }

        Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken);

        Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken);

        /// <summary>A new local timeline of the key, to be filled from its master whose change log reached previousBookmarkId.</summary>
        Task<TimelineSynchronizationState> CreateTimelineReplicaAsync(string timelineKey, string timelineName, SchemaType schemaType, SystemEnvironment homeEnvironment, int? previousBookmarkId, CancellationToken cancellationToken);

        Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey, RandomSequence lastPublicChangeId, Change[] changes, long? lastMasterChangeSequence, CancellationToken cancellationToken);

        Task<Change[]> GetPrivateChangesAsync(string timelineKey, CancellationToken cancellationToken);

        /// <summary>Every change of the timeline, public and private, in the order they were added.</summary>
        Task<Change[]> GetChangesAsync(string timelineKey, CancellationToken cancellationToken);

        Task<TimelineSynchronizationState> CommitPrivateChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken);
    }
}
