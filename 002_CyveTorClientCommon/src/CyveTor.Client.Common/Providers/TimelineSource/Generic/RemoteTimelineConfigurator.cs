/*
 * Finds the newest server timeline that belongs to this device's environment and schema, and turns
 * a server timeline into a local replica. FindServerTimelineAsync asks the server for timelines
 * and filters and ranks them itself. PullRemoteTimelineAsync first deletes every local timeline of
 * the same schema. It then creates a replica seeded from the server's last change id. Deletion
 * locks the affected timelines before removing them one by one.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Storage.Synchronization;
using CyveTor.Client.Synchronization;
using Shared.Storage;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Locking;

namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
    public class RemoteTimelineConfigurator : IRemoteTimelineConfigurator
    {
        private readonly IDeviceInfoReader _deviceInfoReader;
        private readonly TimelineSynchronizationFactory _timelineSynchronizationFactory;
        private readonly ITimelineService _timelineService;
        private readonly ServerHttpClientFactory _serverHttpClientFactory;
        private readonly TimelineLockService _timelineLockService;

        public RemoteTimelineConfigurator(
            IDeviceInfoReader deviceInfoReader,
            TimelineSynchronizationFactory timelineSynchronizationFactory,
            ITimelineService timelineService,
            ServerHttpClientFactory serverHttpClientFactory,
            TimelineLockService timelineLockService)
        {
            _deviceInfoReader = deviceInfoReader;
            _timelineSynchronizationFactory = timelineSynchronizationFactory;
            _timelineService = timelineService;
            _serverHttpClientFactory = serverHttpClientFactory;
            _timelineLockService = timelineLockService;
        }

        /// <summary>
        /// Returns null when the server gives no timeline list or no timeline passes the filter;
        /// otherwise returns the most recently updated match.
        /// </summary>
        public async Task<V3TimelineResource> FindServerTimelineAsync(
            ChangeLogSchema changeLogSchema,
            SettingsServer serverSettings,
            TimelineUpdateProtocol? updateProtocol,
            CancellationToken cancellationToken)
        {
            // A new client is built per call from the server settings and disposed when the block
            // ends, after the query completes.
            using (var httpClient = _serverHttpClientFactory.CreateHttpClient(serverSettings.Url, serverSettings.Credentials, serverSettings.DefaultRequestHeaders))
            {
                var deviceInfo = await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
                var info = SystemInfo.Current;
                // The environment id derived here is used twice: as the server query parameter and
                // again in the local filter below.
                var systemEnvironment = SystemEnvironment.CreateCurrent(info, deviceInfo);
                var schemaName = changeLogSchema.Type.Name;

                // Checks for cancellation after the device-info await and before starting the
                // network request.
                cancellationToken.ThrowIfCancellationRequested();
                // A missing Resource or a null Timelines both end as null through the
                // null-conditional access.
                var timelines = (await httpClient.GetTimelinesAsync(
                    startChangeset: null,
                    skipSharedTimelines: false,
                    environmentId: systemEnvironment.EnvironmentId,
                    schemaType: schemaName,
                    cancellationToken).ConfigureAwait(false)).Resource?.Timelines;

                if (timelines == null)
                    return null;

                // The server results are filtered again locally: self link present, same home
                // environment, same schema name. A null updateProtocol accepts any protocol;
                // otherwise the enum's ToString text must equal the resource's string. Of two
                // matches updated an hour apart, the later one is returned.
                return (from remoteTimeline in timelines
                    where remoteTimeline.Links.Url(LinkRel.TimelineSelf) != null
                          && remoteTimeline.HomeEnvironment.EnvironmentId == systemEnvironment.EnvironmentId
                          && remoteTimeline.Schema.Name == changeLogSchema.Type.Name
                          && (updateProtocol.HasValue == false || remoteTimeline.UpdateProtocol == updateProtocol.ToString())
                    orderby remoteTimeline.LastUpdate.UpdatedUtcTime descending
                    select remoteTimeline
                ).FirstOrDefault();
            }
        }

        public async Task<string> PullRemoteTimelineAsync(V3TimelineResource remoteTimelineResource, string timelineHome, SystemEnvironment homeEnvironment, CancellationToken cancellationToken)
        {
            // The local synchronization database is chosen by the remote schema name and the
            // caller's timelineHome.
            ILocalTimelineSynchronizationDatabase localSynchronization = 
                _timelineSynchronizationFactory.CreateLocal(new SettingsServerTimeline(remoteTimelineResource.Schema.Name, timelineHome));

            // Local timelines of this schema are deleted before the replica is created, so the
            // replica doesn't sit beside an older timeline of the same schema.
            await EnsureTimelinesOfSchemaDoesNotExistAsync(
                    schemaName: remoteTimelineResource.Schema.Name,
                    systemEnvironment: homeEnvironment,
                    reason: "Configuring GPS Timeline",
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // A null LastChangeId gives a null bookmark. Otherwise the bookmark is the Sequence
            // parsed from that id.
            var previousBookmarkId = remoteTimelineResource.LastChangeId != null
                ? (int?)(RandomSequence.Parse(remoteTimelineResource.LastChangeId).Sequence)
                : null;

            TimelineSynchronizationState synchronizationState = await localSynchronization
                .CreateTimelineReplicaAsync(
                    remoteTimelineResource.TimelineKey,
                    timelineName: null,
                    schemaType: remoteTimelineResource.Schema.CreateSchemaType(),
                    homeEnvironment: homeEnvironment,
                    previousBookmarkId: previousBookmarkId,
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // A null state becomes an ArgumentException, so callers never get a null key.
            if (synchronizationState == null)
                throw new ArgumentException(@"Creating timeline sync failed");

            // The caller receives the key stored in the new synchronization state.
            return synchronizationState.TimelineKey;
        }

        /// <summary>
        /// Wraps the single name in a one-element array and delegates to the array overload.
        /// </summary>
        public Task EnsureTimelinesOfSchemaDoesNotExistAsync(string schemaName, SystemEnvironment systemEnvironment, string reason, CancellationToken cancellationToken)
        {
            return EnsureTimelinesOfSchemaDoesNotExistAsync(new[] { schemaName }, systemEnvironment, reason, cancellationToken);
        }

        public async Task EnsureTimelinesOfSchemaDoesNotExistAsync(string[] schemaNames, SystemEnvironment systemEnvironment, string reason, CancellationToken cancellationToken)
        {
            // Every local timeline whose schema type name matches one of schemaNames through
            // IsAnyOfIgnoringCase is selected.
            var toBeDeletedTimelines = (await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false))
                .Where(tl => tl.Schema.Type.Name.IsAnyOfIgnoringCase(schemaNames))
                .ToArray();

            // The wait limit for acquiring the update lock.
            var timeout = TimeSpan.FromSeconds(20);

            // All selected timelines are locked together, and the lock is held until every
            // deletion in the block has finished.
            using (await _timelineLockService
                .LockTimelinesForUpdateAsync(toBeDeletedTimelines.Select(t => t.TimelineKey).ToArray(), timeout, cancellationToken)
                .ConfigureAwait(false))
            {
                // Deletions run in sequence. A failure stops the loop, and leaving the using block
                // still disposes the lock.
                foreach (var timeline in toBeDeletedTimelines)
                {
                    await _timelineService.DeleteTimelineAsync(
                        timeline.TimelineKey, reason, systemEnvironment, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
