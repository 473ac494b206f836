using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Storage.Synchronization
{
    /// <summary>
    /// Where a timeline's change log stands on one side: its key, whether that side is the timeline's home,
    /// and the last public change it has.
    /// </summary>
    public class TimelineSynchronizationState
    {
        public TimelineSynchronizationState(string timelineKey, bool isMaster, RandomSequence lastPublicChangeId, RandomSequence lastGarbageCollectedChangeId)
        {
            TimelineKey = timelineKey;
            IsMaster = isMaster;
            LastPublicChangeId = lastPublicChangeId;
            LastGarbageCollectedChangeId = lastGarbageCollectedChangeId;
        }

        public string TimelineKey { get; }

        public bool IsMaster { get; }

        public RandomSequence LastPublicChangeId { get; }

        public RandomSequence LastGarbageCollectedChangeId { get; }
    }

    public class TimelineSynchronizationStates
    {
        public TimelineSynchronizationStates(TimelineSynchronizationState local, TimelineSynchronizationState remote)
        {
            Local = local;
            Remote = remote;
        }

        public TimelineSynchronizationState Local { get; }

        public TimelineSynchronizationState Remote { get; }
    }

    public class NewPublicChanges
    {
        public NewPublicChanges(TimelineSynchronizationState timelineSynchronizationState, Change[] changes)
        {
            TimelineSynchronizationState = timelineSynchronizationState;
            Changes = changes;
        }

        public TimelineSynchronizationState TimelineSynchronizationState { get; }

        public Change[] Changes { get; }
    }

    public class TimelineSynchronizationException : Exception
    {
        public TimelineSynchronizationException(string message) : base(message)
        {
        }
    }

    public class LocalTimelineNotFoundException : TimelineSynchronizationException
    {
        public LocalTimelineNotFoundException(string timelineKey) : base("Local timeline " + timelineKey + " not found.")
        {
        }
    }

    public class RemoteTimelineNotFoundException : TimelineSynchronizationException
    {
        public RemoteTimelineNotFoundException(string timelineKey) : base("Server timeline " + timelineKey + " not found.")
        {
        }
    }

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

    /// <summary>
    /// What a synchronization reports as it goes: the timeline it is at and what happened to it.
    /// </summary>
    public class TimelineSynchronizationHandler
    {
        public TimelineSynchronizationHandler(SettingsServerTimeline serverTimeline)
        {
            ServerTimeline = serverTimeline;
        }

        public SettingsServerTimeline ServerTimeline { get; }
    }

    public class TimelineSynchronizationFactory
    {
        private readonly ITimelineService _timelineService;
        private readonly ServerHttpClientFactory _serverHttpClientFactory;
        private readonly IDeviceInfoReader _deviceInfoReader;

        public TimelineSynchronizationFactory(ITimelineService timelineService, ServerHttpClientFactory serverHttpClientFactory, IDeviceInfoReader deviceInfoReader)
        {
            _timelineService = timelineService;
            _serverHttpClientFactory = serverHttpClientFactory;
            _deviceInfoReader = deviceInfoReader;
        }

        public ILocalTimelineSynchronizationDatabase CreateLocal(SettingsServerTimeline serverTimeline) => new LocalTimelineSynchronizationDatabase(_timelineService, _deviceInfoReader, serverTimeline);

        public IRemoteTimelineSynchronizationDatabase CreateRemote(SettingsServer server, SettingsServerTimeline serverTimeline) => new RemoteTimelineSynchronizationDatabase(_serverHttpClientFactory, _deviceInfoReader, server, serverTimeline);

        public TimelineSynchronizationHandler CreateHandler(SettingsServer server, SettingsServerTimeline serverTimeline) => new TimelineSynchronizationHandler(serverTimeline);
    }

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

    internal class RemoteTimelineSynchronizationDatabase : IRemoteTimelineSynchronizationDatabase
    {
        private readonly ServerHttpClientFactory _clientFactory;
        private readonly IDeviceInfoReader _deviceInfoReader;
        private readonly SettingsServer _server;
        private readonly SettingsServerTimeline _serverTimeline;

        public RemoteTimelineSynchronizationDatabase(ServerHttpClientFactory clientFactory, IDeviceInfoReader deviceInfoReader, SettingsServer server, SettingsServerTimeline serverTimeline)
        {
            _clientFactory = clientFactory;
            _deviceInfoReader = deviceInfoReader;
            _server = server;
            _serverTimeline = serverTimeline;
        }

        public async Task<V3TimelineResource[]> GetTimelinesAsync(CancellationToken cancellationToken)
        {
            using (var client = CreateClient())
            {
                var environmentId = _serverTimeline.Home == TimelineHome.Device ? (await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false)).EnvironmentId : null;
                return (await client.GetTimelinesAsync(null, false, environmentId, _serverTimeline.SchemaName, cancellationToken).ConfigureAwait(false)).Resource?.Timelines ?? new V3TimelineResource[0];
            }
        }

        public async Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken)
        {
            using (var client = CreateClient())
            {
                return State(await client.GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false));
            }
        }

        public async Task<NewPublicChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence lastPublicChangeId, int maximumCount, CancellationToken cancellationToken)
        {
            using (var client = CreateClient())
            {
                var changes = await client.GetChangesAsync(timelineKey, lastPublicChangeId?.Sequence ?? 0, maximumCount, cancellationToken).ConfigureAwait(false);
                return new NewPublicChanges(State(changes.Timeline), changes.Changes.Select(ToChange).ToArray());
            }
        }

        public async Task<TimelineSynchronizationState> CreateTimelineMasterAsync(string timelineKey, string timelineName, SchemaType schemaType, bool isShared, bool isChangeLog, CancellationToken cancellationToken)
        {
            var environmentId = (await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false)).EnvironmentId;
            using (var client = CreateClient())
            {
                return State(await client.CreateTimelineAsync(new V3TimelineResource
                {
                    TimelineKey = timelineKey,
                    UpdateProtocol = (isChangeLog ? TimelineUpdateProtocol.ChangeLog : TimelineUpdateProtocol.Legacy).ToString(),
                    Schema = new V3SchemaResource { Name = schemaType.Name },
                    HomeEnvironment = new V3EnvironmentResource { EnvironmentId = _serverTimeline.Home == TimelineHome.Device ? environmentId : null }
                }, cancellationToken).ConfigureAwait(false));
            }
        }

        public async Task<(IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> Committed, TimelineSynchronizationState State)> PushChangesAsync(string timelineKey, Change[] changes, CancellationToken cancellationToken)
        {
            using (var client = CreateClient())
            {
                var result = await client.PushChangesAsync(timelineKey, changes.Select(ToResource).ToArray(), cancellationToken).ConfigureAwait(false);
                return (result.Committed.Select(c => new KeyValuePair<RandomSequence, RandomSequence>(RandomSequence.Parse(c.PrivateChangeId), RandomSequence.Parse(c.PublicChangeId))).ToArray(), State(result.Timeline));
            }
        }

        private ServerHttpClient CreateClient() => _clientFactory.CreateHttpClient(_server.Url, _server.Credentials, _server.DefaultRequestHeaders);

        private TimelineSynchronizationState State(V3TimelineResource timeline)
        {
            return timeline == null ? null : new TimelineSynchronizationState(timeline.TimelineKey, _serverTimeline.Home == TimelineHome.Server, timeline.LastChangeId == null ? null : RandomSequence.Parse(timeline.LastChangeId), null);
        }

        private static Change ToChange(V3ChangeResource change)
        {
            return Change.CreateNew(RandomSequence.Parse(change.ChangeId), (EntityTypes)change.EntityType, change.EntityId, new EntityValues(change.Values));
        }

        private static V3ChangeResource ToResource(Change change)
        {
            return new V3ChangeResource { ChangeId = change.ChangeId.ToString(), EntityType = (int)change.EntityType, EntityId = change.EntityId, Values = change.NewValues.Values.ToDictionary(v => v.Key, v => v.Value) };
        }
    }
}
