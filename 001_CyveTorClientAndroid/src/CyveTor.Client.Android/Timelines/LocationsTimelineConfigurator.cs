/*
 * Adds and removes one locations change-log timeline in the global app settings, both as a local
 * store timeline and as a server timeline under the device home. Each change is then followed by a
 * cache invalidation on the queryable timeline service. Starting commits the settings before
 * invalidating, and only schedules synchronization once the invalidation has completed without
 * fault; stopping invalidates but schedules nothing. ConfigureSettings only edits the updater, so
 * its caller must commit.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Providers.TimelineSource;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Timelines
{
    public class LocationsTimelineConfigurator
    {
        private readonly GlobalAppSettings globalAppSettings;
        private readonly QueryableTimelineService queryableTimelineService;
        private readonly TimelineSynchronizationScheduler synchronizationScheduler;
        private readonly ChangeLogSchema schema;
        private readonly string serverTimelineName;

        public LocationsTimelineConfigurator(GlobalAppSettings globalAppSettings, QueryableTimelineService queryableTimelineService, TimelineSynchronizationScheduler synchronizationScheduler)
        {
            this.globalAppSettings = globalAppSettings;
            this.queryableTimelineService = queryableTimelineService;
            this.synchronizationScheduler = synchronizationScheduler;
            // The schema and server timeline name are fixed here, so start and stop build matching
            // entries from the same values.
            this.schema = ChangeLogSchemas.Locations;
            this.serverTimelineName = TimelineHome.Device;
        }

        /// <summary>
        /// Appends the local and server entries to the existing lists and returns the affected
        /// schema; nothing is persisted until the caller commits the updater.
        /// </summary>
        public ChangeLogSchema[] ConfigureSettings(IGlobalAppSettingsUpdater updater)
        {
          SettingsServer server;
          SettingsServerTimeline[] timelines;

          var local = updater.GetLocalStoreTimelines();
          updater.SetLocalStoreTimelines(
            local
                .Concat(new[]
                {
                    LocalStoreTimeline.Create(schema.Type.Name)
                })
                .ToArray());

          server = updater.GetServer();
          timelines = server.Timelines.Concat(
            new[] { new SettingsServerTimeline(schema.Type.Name, serverTimelineName) }
          ).ToArray();
          // SetTimelines returns a server value, which has to be handed back through SetServer for
          // the updater to hold the new list.
          server = server.SetTimelines(timelines);
          updater.SetServer(server);

          return new[] { schema };
        }

        public async Task StartTrackingAsync(CancellationToken cancellationToken)
        {
            var updater = await globalAppSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false);
            // The commit happens inside the using block, before the updater is disposed.
            using (updater)
            {
                this.ConfigureSettings(updater);

                await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            var args = new TimelineInitializedEvent(new TimelineInfo(schema, null, null));
            // The invalidation itself runs with CancellationToken.None; the caller's token only
            // governs the continuation, so cancelling skips scheduling but does not stop
            // invalidation.
            queryableTimelineService.InvalidateQueryableTimelineCacheAsync(new TimelineInitializedEvent[] { args }, false, CancellationToken.None)
                .ContinueWith(new Action<Task>(this.OnCacheInvalidated), cancellationToken)
                .Forget();
        }

        public async Task StopTrackingAsync(CancellationToken cancellationToken)
        {
          var updater = await globalAppSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false);
          using (updater)
          {
            // The entry to remove is rebuilt from the same type name that StartTrackingAsync
            // added.
            updater.SetLocalStoreTimelines(
              LocalStoreTimelineHelper.RemoveLocalStoreTimeline(updater
                .GetLocalStoreTimelines(),
                  LocalStoreTimeline.Create(schema.Type.Name)));

            var server = updater.GetServer();
            var timelines = server.Timelines.RemoveServerTimeline(
              new SettingsServerTimeline(schema.Type.Name, serverTimelineName));

            server = server.SetTimelines(timelines);
            updater.SetServer(server);

            await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
          }

          var args = new TimelineInitializedEvent(new TimelineInfo(schema, null, null));
          // No continuation here, so stopping never schedules a synchronization.
          queryableTimelineService.InvalidateQueryableTimelineCacheAsync(new TimelineInitializedEvent[] { args }, false, CancellationToken.None)
            .Forget();
        }

        /// <summary>
        /// A canceled task is not faulted, so it still schedules synchronization.
        /// </summary>
        private void OnCacheInvalidated(Task task)
        {
            if (!task.IsFaulted)
            {
                this.synchronizationScheduler.Schedule();
            }
        }
    }
}
