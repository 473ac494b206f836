using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Providers.TimelineSource;
using CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using TaskExtensions = Oblatix.CyveTor.Shared.TaskExtensions;

namespace CyveTor.Client.Android.Timelines
{
    /// <summary>
    /// Adds the device-local change-log timelines to the app settings and takes them out again.
    /// Both directions make their settings changes while holding the timeline service's upgrade
    /// lock. The cache invalidation that follows runs after the lock is released.
    /// </summary>
    public class LocalStoreTimelineConfigurator
    {
        private readonly GlobalAppSettings appSettings;
        private readonly QueryableTimelineService queryableTimelineService;
        private readonly TimelineSynchronizationScheduler synchronizationScheduler;
        /// <summary>
        /// Read once in the constructor, so later changes to the local store timeline's owned
        /// schemas are not seen by this instance.
        /// </summary>
        private readonly ChangeLogSchema[] localStoreTimelineSchemas;
        /// <summary>
        /// Server timelines are added and removed as a schema type name paired with this home.
        /// Removal in StopTrackingAsync only matches entries built the same way.
        /// </summary>
        private readonly string timelineHome = TimelineHome.Device;

        public LocalStoreTimelineConfigurator(GlobalAppSettings appSettings, QueryableTimelineService queryableTimelineService, QueryableLocalStoreTimeline queryableLocalStoreTimeline, TimelineSynchronizationScheduler synchronizationScheduler)
        {
            this.appSettings = appSettings;
            this.queryableTimelineService = queryableTimelineService;
            this.localStoreTimelineSchemas = queryableLocalStoreTimeline.GetOwnedSchemas();
            this.synchronizationScheduler = synchronizationScheduler;
        }

        /// <summary>
        /// Only stages changes on the updater and never commits; StartTrackingAsync commits
        /// afterwards. Returns the two schemas that were registered as server timelines.
        /// </summary>
        public ChangeLogSchema[] ConfigureSettings(IGlobalAppSettingsUpdater updater)
        {
            var localStoreTimelines = updater.GetLocalStoreTimelines();
            var localStoreTimelineTypes = localStoreTimelineSchemas
                .Select(it => LocalStoreTimeline.Create(it.Type.Name))
                .ToArray();
            var updatedLocalStoreTimelines = LocalStoreTimelineHelper.AddLocalStoreTimeline(localStoreTimelines, localStoreTimelineTypes);

            var localStoreChangeLogsStore = new ChangeLogSchema[]
            {
                ChangeLogSchemas.Application,
                ChangeLogSchemas.ComputerUsage
            };

            var settingsServer = updater.GetServer();
            var localStoreServerTimelines = settingsServer.Timelines;
            foreach (var schema in localStoreChangeLogsStore)
            {
                // AddServerTimeline's result is reassigned on each pass, so both entries
                // accumulate. Starting from an empty list, the loop ends with Application and
                // ComputerUsage, both paired with the device home.
                localStoreServerTimelines = localStoreServerTimelines.AddServerTimeline(new SettingsServerTimeline(schema.Type.Name, timelineHome));
            }

            // Neither setter takes effect until the caller commits the updater.
            updater.SetServer(settingsServer.SetTimelines(localStoreServerTimelines));
            updater.SetLocalStoreTimelines(updatedLocalStoreTimelines);

            return localStoreChangeLogsStore;
        }

        public async Task StartTrackingAsync(CancellationToken cancellationToken)
        {
            // The lock is taken before the updater opens and held through the commit, so the
            // settings change completes before the lock is released.
            using (await queryableTimelineService.LockForUpgradeAsync().ConfigureAwait(false))
            using (var updater = await appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                ConfigureSettings(updater);
                await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            var localStoreChangelogApplicationsSchema = localStoreTimelineSchemas.Select(it => new TimelineInitializedEvent(new TimelineInfo(it, null, null))).ToArray();
            // The invalidation gets CancellationToken.None, so it runs to completion even if the
            // caller cancels. The continuation gets the caller's token, so a cancellation before
            // it runs skips Schedule. Only a fault suppresses scheduling; a cancelled invalidation
            // still schedules.
            TaskExtensions.Forget(queryableTimelineService.InvalidateQueryableTimelineCacheAsync(localStoreChangelogApplicationsSchema, false, CancellationToken.None)
                .ContinueWith(it =>
                {
                    if (!it.IsFaulted)
                    {
                        synchronizationScheduler.Schedule();
                    }
                }, cancellationToken));
        }

        public async Task StopTrackingAsync(CancellationToken cancellationToken)
        {
            using (await queryableTimelineService.LockForUpgradeAsync().ConfigureAwait(false))
            using (var updater = await appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                var localStoreTimelines = updater.GetLocalStoreTimelines();
                var localStoreTimelineTypes = localStoreTimelineSchemas
                    .Select(it => LocalStoreTimeline.Create(it.Type.Name))
                    .ToArray();

                // An entry is dropped only when Contains finds it equal to one of the freshly
                // created values for the owned schemas. Entries for other schemas are kept.
                var remainingLocalStoreTimelines = localStoreTimelines.Where(it => !localStoreTimelineTypes.Contains(it)).ToArray();
                updater.SetLocalStoreTimelines(remainingLocalStoreTimelines);

                var settingsServer = updater.GetServer();
                // Removes the same two schemas that ConfigureSettings adds, but they are written
                // out here rather than taken from its result. Both lists must change together.
                var localStoreServerTimelines = settingsServer.Timelines.RemoveServerTimeline(new SettingsServerTimeline(ChangeLogSchemas.Application.Type.Name, timelineHome)).RemoveServerTimeline(new SettingsServerTimeline(ChangeLogSchemas.ComputerUsage.Type.Name, timelineHome));

                updater.SetServer(settingsServer.SetTimelines(localStoreServerTimelines));

                await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            var localStoreChangelogApplicationsSchema = localStoreTimelineSchemas.Select(it => new TimelineInitializedEvent(new TimelineInfo(it, null, null))).ToArray();
            // Unlike StartTrackingAsync, nothing is scheduled after the invalidation, and its
            // failure goes unobserved.
            TaskExtensions.Forget(queryableTimelineService.InvalidateQueryableTimelineCacheAsync(localStoreChangelogApplicationsSchema, false, CancellationToken.None));
        }
    }
}
