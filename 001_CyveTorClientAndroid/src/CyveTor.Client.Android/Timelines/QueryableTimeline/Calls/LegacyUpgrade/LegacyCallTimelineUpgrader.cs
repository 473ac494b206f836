/*
 * Moves a device-scoped phone-call timeline from a settings server into a local timeline, then
 * deletes the server copy. The legacy key is saved in app settings first. All other local call
 * timelines are deleted and the server's state for the legacy key is read; if there is none, the
 * method stops there. Otherwise a local replica is found or created, its key is saved, changes are
 * pulled until both change ids match, and a server master is ensured under the local key. A full
 * server-to-local sync follows, then the legacy server timeline is deleted and both saved keys are
 * cleared, so they stay set if any step throws.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.Storage.Synchronization;
using CyveTor.Client.Synchronization;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.Caching;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Calls.LegacyUpgrade
{
    /// <summary>
    /// Holds no state of its own between calls; the keys that survive a failed migration live only
    /// in appSettings.
    /// </summary>
    public class LegacyCallTimelineUpgrader
    {
        private readonly TimelineSynchronizationFactory timelineSynchronizationFactory;
        private readonly ITimelineService timelineService;
        private readonly IDeviceInfoReader deviceInfoReader;
        private readonly ITimelineCache timelineCache;
        private readonly TimelineSynchronizationService timelineSynchronizationService;
        private readonly ServerHttpClientFactory serverHttpClientFactory;
        /// <summary>
        /// Settings store for the legacy remote key and the new local key.
        /// </summary>
        private readonly GlobalAppSettings appSettings;

        public LegacyCallTimelineUpgrader(TimelineSynchronizationFactory timelineSynchronizationFactory, ITimelineService timelineService, IDeviceInfoReader deviceInfoReader, ITimelineCache timelineCache, TimelineSynchronizationService timelineSynchronizationService, ServerHttpClientFactory serverHttpClientFactory, GlobalAppSettings appSettings)
        {
            this.timelineSynchronizationFactory = timelineSynchronizationFactory;
            this.timelineService = timelineService;
            this.deviceInfoReader = deviceInfoReader;
            this.timelineCache = timelineCache;
            this.timelineSynchronizationService = timelineSynchronizationService;
            this.serverHttpClientFactory = serverHttpClientFactory;
            this.appSettings = appSettings;
        }

        // target timeline key is null if there was no old timeline synchronized
        public async Task<string> MigrateLegacyCallTimelineAsync(string legacyTimelineKey, string newLocalTimelineKey, SettingsServer settingsServer, CancellationToken cancellationToken)
        {
            // May be null; the replica step then falls back to a fresh GUID key.
            string targetTimelineKey = newLocalTimelineKey;

            if (legacyTimelineKey is null)
                throw new ArgumentException(nameof(legacyTimelineKey));
            // Saved before any network work, and cleared only after every later step succeeds.
            StoreRemoteLegacyTimelineKey(legacyTimelineKey);

            // One descriptor (phone-calls schema, device home) is shared by the remote database,
            // the local database and the sync handler.
            SettingsServerTimeline remoteLegacyTimeline = new SettingsServerTimeline(ChangeLogSchemas.PhoneCalls.Type.Name, TimelineHome.Device);
            IRemoteTimelineSynchronizationDatabase remoteLegacyTimelineDatabase = timelineSynchronizationFactory.CreateRemote(settingsServer, remoteLegacyTimeline);
            ILocalTimelineSynchronizationDatabase localLegacyTimelineDatabase = timelineSynchronizationFactory.CreateLocal(remoteLegacyTimeline);

            var currentEnvironmentInfo = SystemInfo.Current;
            var deviceInfo = await deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
            // Built once and reused for the local deletions and for replica creation.
            SystemEnvironment legacyTimelineSystemEnvironment = SystemEnvironment.CreateCurrent(currentEnvironmentInfo, deviceInfo);

            var allTimelines = await timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
            var localCallLegacyTimelines = allTimelines
                .Where(p => p.Schema.Type.Name == ChangeLogSchemas.PhoneCalls.Type.Name)
                .ToArray();
            var localCallLegacyTimeline = localCallLegacyTimelines
                .FirstOrDefault(p => p.TimelineKey == targetTimelineKey);
            // Lazily compares each call timeline's key to the kept one. Example: call timelines A,
            // B, C with target B deletes A and C; with no match the comparison is against null, so
            // every call timeline with a non-null key is deleted.
            var otherLocalLegacyCallTimelines = localCallLegacyTimelines.Where(p => p.TimelineKey != localCallLegacyTimeline?.TimelineKey);

            // cleanup other local timelines
            foreach (var timelineToRemove in otherLocalLegacyCallTimelines)
            {
                await timelineService.DeleteTimelineAsync(timelineToRemove.TimelineKey, LocalTimelineService.SystemUser, legacyTimelineSystemEnvironment, cancellationToken).ConfigureAwait(false);
            }

            // A null remote database yields a null state, which leads to the early return below.
            TimelineSynchronizationState remoteLegacyTimelineStateLastSynchronized = remoteLegacyTimelineDatabase != null
                ? await remoteLegacyTimelineDatabase.GetTimelineStateAsync(legacyTimelineKey, cancellationToken)
                    .ConfigureAwait(false)
                : null;
            if (remoteLegacyTimelineStateLastSynchronized is null)
            {
                // Nothing on the server to migrate: returns the surviving local key or null, and
                // the legacy key stays saved in settings.
                return localCallLegacyTimeline?.TimelineKey;
            }

            TimelineSynchronizationState localCallLegacyTimelineStateLastSynchronized;
            if (localCallLegacyTimeline is null)
            {
                // Creates the local replica under the target key, or a new GUID key when the
                // target is null.
                localCallLegacyTimelineStateLastSynchronized = await localLegacyTimelineDatabase.CreateTimelineReplicaAsync(targetTimelineKey ?? Guid.NewGuid().ToString(), null, ChangeLogSchemas.PhoneCalls.Type, legacyTimelineSystemEnvironment, null, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                localCallLegacyTimelineStateLastSynchronized = await localLegacyTimelineDatabase.GetTimelineStateAsync(targetTimelineKey, cancellationToken).ConfigureAwait(false);
            }

            if (localCallLegacyTimelineStateLastSynchronized is null)
                throw new System.ArgumentException("Local legacy call timeline state is null for legacy timelineKey");

            // Saved before syncing so that a failed sync still leaves the local key in settings.
            StoreLocalLegacyTimelineKey(localCallLegacyTimelineStateLastSynchronized.TimelineKey);
            // Pulls the legacy server changes into the local replica through the loop in
            // SynchronizeAsync.
            await SynchronizeAsync(remoteLegacyTimelineDatabase, localLegacyTimelineDatabase, new TimelineSynchronizationStates(localCallLegacyTimelineStateLastSynchronized, remoteLegacyTimelineStateLastSynchronized), ResourceArrays.GetInt(35), cancellationToken).ConfigureAwait(false);

            // state of local timeline from server
            TimelineSynchronizationState localLegacyTimelineState = await remoteLegacyTimelineDatabase.GetTimelineStateAsync(localCallLegacyTimelineStateLastSynchronized.TimelineKey, cancellationToken).ConfigureAwait(false);
            if (localLegacyTimelineState is null)
            {
                // No server timeline exists for that key, so a master is created there with the
                // phone-calls schema.
                localLegacyTimelineState = await remoteLegacyTimelineDatabase
                    .CreateTimelineMasterAsync(localCallLegacyTimelineStateLastSynchronized.TimelineKey, null, ChangeLogSchemas.PhoneCalls.Type, false, true, cancellationToken).ConfigureAwait(false);
            }

            if (localLegacyTimelineState is null)
                throw new ArgumentException($"Remote legacy master call timeline state is null for legacy timelineKey: {localCallLegacyTimelineStateLastSynchronized.TimelineKey}");

            try
            {
                // Refreshes the cached timeline list only if it is older than the number of
                // minutes read from ResourceArrays.
                await timelineCache.RefreshTimelineListIfStaleAsync(TimeSpan.FromMinutes(ResourceArrays.GetDouble(1)), cancellationToken).ConfigureAwait(false);
                // Runs a server-to-local sync over the same descriptor; any exception is rethrown
                // as an ArgumentException that keeps the original as its inner exception.
                await timelineSynchronizationService.SynchronizeAsync(remoteLegacyTimelineDatabase, localLegacyTimelineDatabase, timelineSynchronizationFactory.CreateHandler(settingsServer, remoteLegacyTimeline), TimelineSynchronizationDirection.FromServerToLocal, ResourceArrays.GetInt(35), true,
                    null,
                    () => true, _ =>
                    {
                    }, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Error on auto legacy star timeline synchronization {localCallLegacyTimelineStateLastSynchronized.TimelineKey}", ex);
            }

            // A client is created for this one delete and disposed in the finally block even if
            // the delete throws.
            var serverClient = serverHttpClientFactory.CreateHttpClient(settingsServer.Url, settingsServer.Credentials, settingsServer.DefaultRequestHeaders);
            try
            {
                // A cancelled run stops here, leaving the legacy server timeline and both saved
                // keys in place.
                cancellationToken.ThrowIfCancellationRequested();
                // Deletes the legacy server timeline by the key reported in its server state; a
                // null response is treated as failure.
                var serverTimelineDeleteResponse = await serverClient.DeleteTimelineAsync(remoteLegacyTimelineStateLastSynchronized.TimelineKey, cancellationToken).ConfigureAwait(false);
                if (serverTimelineDeleteResponse == null)
                    throw new ArgumentException($"Remote legacy master call timeline cannot be deleted {remoteLegacyTimelineStateLastSynchronized.TimelineKey}");
            }
            finally
            {
                serverClient?.Dispose();
            }

            // Both keys are cleared only after every step has succeeded.
            StoreRemoteLegacyTimelineKey(null);
            StoreLocalLegacyTimelineKey(null);
            // May differ from newLocalTimelineKey when a GUID key was generated for the replica.
            return localCallLegacyTimelineStateLastSynchronized.TimelineKey;
        }

        /// <summary>
        /// Blocks the calling thread on the async settings updater via Result and Wait, so failures
        /// surface as AggregateException; a null argument writes null to the setting.
        /// </summary>
        public void StoreRemoteLegacyTimelineKey(string remoteTimelineKey)
        {
            using (var storeUpdater = appSettings.GetUpdaterAsync(CancellationToken.None).Result)
            {
                storeUpdater.Update(nameof(GlobalAppSettingsModel.LegacyCallsTimelineKey), remoteTimelineKey);
                storeUpdater.CommitAsync(CancellationToken.None).Wait();
            }
        }

        /// <summary>
        /// Same blocking pattern as StoreRemoteLegacyTimelineKey, but for the local-key setting.
        /// </summary>
        public void StoreLocalLegacyTimelineKey(string localTimelineKey)
        {
            using (var storeUpdater = appSettings.GetUpdaterAsync(CancellationToken.None).Result)
            {
                storeUpdater.Update(nameof(GlobalAppSettingsModel.LegacyCallsTimelineKey_Local), localTimelineKey);
                storeUpdater.CommitAsync(CancellationToken.None).Wait();
            }
        }

        /// <summary>
        /// Repeats until local and remote last public change ids are equal. Each pass validates
        /// both states, fetches changes after the local id and appends them. It then rebuilds the
        /// states from the returned local state and the server state sent with the changes.
        /// Example: local sequence 10 and remote 25 fetch the changes after 10, append them, and
        /// loop until both ids match.
        /// </summary>
        private async Task SynchronizeAsync(IRemoteTimelineSynchronizationDatabase remoteDatabase, ILocalTimelineSynchronizationDatabase localDatabase, TimelineSynchronizationStates synchronizationStates, int syncOptions, CancellationToken cancellationToken)
        {
            while (true)
            {
                if (synchronizationStates.Local is null)
                {
                    throw new LocalTimelineNotFoundException(null);
                }

                // Only a master local timeline may receive pulled changes; a replica made by
                // CreateTimelineReplicaAsync must report IsMaster for the migration to pass.
                if (!synchronizationStates.Local.IsMaster)
                {
                    throw new InvalidOperationException("Synchronization can be executed only from master timeline on a local device.");
                }

                if (synchronizationStates.Remote is null)
                {
                    throw new RemoteTimelineNotFoundException(null);
                }

                // Static Equals also treats two null ids as equal, so an empty local and remote
                // timeline returns at once.
                if (Equals(synchronizationStates.Local.LastPublicChangeId, synchronizationStates.Remote.LastPublicChangeId))
                {
                    return;
                }

                // Remote has no id, or local is at or past remote (say local 30, remote 25):
                // nothing can be pulled, so this is an error instead of a silent return.
                if (synchronizationStates.Remote.LastPublicChangeId is null ||
                    synchronizationStates.Local.LastPublicChangeId is object && synchronizationStates.Local.LastPublicChangeId.Sequence >= synchronizationStates.Remote.LastPublicChangeId.Sequence)
                {
                    throw new TimelineSynchronizationException("No new changes in server list.");
                }

                // Checked before fetching and again against the fresh server state, since garbage
                // collection may have advanced between the two reads.
                if (!IsNotMissingGarbageCollectedChanges(synchronizationStates.Local.LastPublicChangeId, synchronizationStates.Remote.LastGarbageCollectedChangeId))
                {
                    throw new TimelineSynchronizationException("Client is missing some changes that are already garbage collected. Client must be reset and synchronized again.");
                }

                var publicChanges = await remoteDatabase.GetNewPublicChangesAsync(synchronizationStates.Remote.TimelineKey, synchronizationStates.Local.LastPublicChangeId, syncOptions, cancellationToken).ConfigureAwait(false);
                if (publicChanges is null)
                {
                    throw new TimelineSynchronizationException("Cannot get new changes from serverist.");
                }

                var lastSynchronizedRemoteTimelineState = publicChanges.TimelineSynchronizationState;
                if (!IsNotMissingGarbageCollectedChanges(synchronizationStates.Local.LastPublicChangeId, lastSynchronizedRemoteTimelineState.LastGarbageCollectedChangeId))
                {
                    throw new TimelineSynchronizationException("Client is missing some changes that are already garbage collected. Client must be reset and synchronized again.");
                }

                // Returns the new local state, which becomes Local on the next pass.
                var changes = await localDatabase.AddPublicChangesAsync(synchronizationStates.Local.TimelineKey, synchronizationStates.Local.LastPublicChangeId, publicChanges.Changes, lastSynchronizedRemoteTimelineState.LastPublicChangeId?.Sequence, cancellationToken).ConfigureAwait(false);
                synchronizationStates = new TimelineSynchronizationStates(changes, lastSynchronizedRemoteTimelineState);
            }
        }

        /// <summary>
        /// True when either id is null or both are equal; otherwise the collected sequence must be
        /// below the local one. Example: local 10 with collected 8 is true, collected 12 is false,
        /// and a different id also at sequence 10 is false.
        /// </summary>
        private bool IsNotMissingGarbageCollectedChanges(RandomSequence lastPublicChangeId, RandomSequence lastGarbageCollectedChangeId)
        {
            if (lastPublicChangeId is object && lastGarbageCollectedChangeId is object && !Equals(lastGarbageCollectedChangeId, lastPublicChangeId))
            {
                return lastGarbageCollectedChangeId.Sequence < lastPublicChangeId.Sequence;
            }

            return true;
        }
    }
}
