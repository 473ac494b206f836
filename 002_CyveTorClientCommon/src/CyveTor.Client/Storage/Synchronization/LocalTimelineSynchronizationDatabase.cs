using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Storage.Synchronization
{
    internal class LocalTimelineSynchronizationDatabase : ILocalTimelineSynchronizationDatabase
    {
        private readonly ITimelineService _timelineService;
        private readonly IDeviceInfoReader _deviceInfoReader;

        public LocalTimelineSynchronizationDatabase(ITimelineService timelineService, IDeviceInfoReader deviceInfoReader, SettingsServerTimeline serverTimeline)
        {
            _timelineService = timelineService;
            _deviceInfoReader = deviceInfoReader;
            ServerTimeline = serverTimeline;
        }

        public SettingsServerTimeline ServerTimeline { get; }

        private bool IsMaster => ServerTimeline.Home == TimelineHome.Device;

        public async Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken)
        {
            var environmentId = (await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false)).EnvironmentId;
            return (await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false))
                .Where(t => t.PrivateChangeLog != null && t.Schema.Type.Name.Equals(ServerTimeline.SchemaName, StringComparison.OrdinalIgnoreCase) && (!IsMaster || t.EnvironmentId == environmentId))
                .ToArray();
        }

        public async Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken)
        {
            return State(await _timelineService.GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false));
        }

        public async Task<TimelineSynchronizationState> CreateTimelineReplicaAsync(string timelineKey, string timelineName, SchemaType schemaType, SystemEnvironment homeEnvironment, int? previousBookmarkId, CancellationToken cancellationToken)
        {
            var timeline = await _timelineService.CreateTimelineAsync(CreateTimeline.Replica(timelineKey, homeEnvironment, 0, timelineName, ChangeLogSchemas.FromName(schemaType.Name), null, homeEnvironment), cancellationToken).ConfigureAwait(false);
            if (previousBookmarkId.HasValue)
            {
                timeline = await _timelineService.CommitPrivateChangesAsync(timeline.TimelineKey, new KeyValuePair<RandomSequence, RandomSequence>[0], previousBookmarkId, cancellationToken).ConfigureAwait(false);
            }

            return State(timeline);
        }

        public async Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey, RandomSequence lastPublicChangeId, Change[] changes, long? lastMasterChangeSequence, CancellationToken cancellationToken)
        {
            return State(await _timelineService.AddPublicChangesAsync(timelineKey, changes, lastMasterChangeSequence, cancellationToken).ConfigureAwait(false));
        }

        public Task<Change[]> GetPrivateChangesAsync(string timelineKey, CancellationToken cancellationToken) => _timelineService.GetPrivateChangesAsync(timelineKey, cancellationToken);

        public async Task<Change[]> GetChangesAsync(string timelineKey, CancellationToken cancellationToken) => (await _timelineService.GetChangesAsync(timelineKey, long.MinValue, long.MaxValue, int.MaxValue, cancellationToken).ConfigureAwait(false)).Changes;

        public async Task<TimelineSynchronizationState> CommitPrivateChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken)
        {
            return State(await _timelineService.CommitPrivateChangesAsync(timelineKey, privateToPublicIds, lastMasterChangeSequence, cancellationToken).ConfigureAwait(false));
        }

        private TimelineSynchronizationState State(Timeline timeline)
        {
            return timeline == null ? null : new TimelineSynchronizationState(timeline.TimelineKey, IsMaster, timeline.PublicChangeLog.CommitedRange?.To, null);
        }
    }
}
