using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Storage.Synchronization
{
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
