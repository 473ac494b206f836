/*
 * At startup, registers change-log schemas that the settings do not yet list as local-store
 * timelines, and adds device-homed Application and ComputerUsage timelines to the server settings.
 * The work runs only when a shared-preference flag is set and at least one owned schema is missing
 * from the current settings snapshot. All changes go through one settings updater and are saved
 * together by a single commit.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Preferences;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Storage.DatabaseInitialization.LegacyUpgrade
{
    public class LocalStoreTimelineLegacyUpgradeService : IStartupService
    {
        private const string LegacyUpgradePreferenceKey = "LegacyUpgradePreferenceKey";

        private readonly GlobalAppSettings m_appSettings;
        private readonly QueryableLocalStoreTimeline timelines;

        public LocalStoreTimelineLegacyUpgradeService(GlobalAppSettings appSettings, QueryableLocalStoreTimeline queryableLocalStoreTimeline)
        {
            m_appSettings = appSettings;
            timelines = queryableLocalStoreTimeline;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            await UpgradeAppSettingsIfNeeded(cancellationToken).ConfigureAwait(false);

            return StartupServiceStartResult.Success;
        }

        /// <summary>
        /// Stopping needs no work, so this returns an already completed task.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        private async Task UpgradeAppSettingsIfNeeded(CancellationToken cancellationToken)
        {
            // A missing key reads as false, so the upgrade runs only when the flag has been
            // explicitly set to true.
            if (!PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetBoolean(LegacyUpgradePreferenceKey, false))
            {
                return;
            }

            // Select is lazy, so every Contains call below re-enumerates the snapshot's timeline
            // names.
            var knownTimelines = new { Timelines = m_appSettings.GetSnapshot().GetLocalStoreTimelines().Select(t => t.SchemaName) };
            var availableChangeLogSchema = timelines.GetOwnedSchemas();

            // Matching ignores case, so schema "Application" counts as known when the settings
            // list "application". If there are no owned schemas, All returns true and nothing
            // changes.
            if (availableChangeLogSchema.All(schema => knownTimelines.Timelines.Contains(schema.Type.Name, StringComparer.OrdinalIgnoreCase)))
            {
                return;
            }

            using (var settingsUpdater = await m_appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                // Starts from the updater's current list rather than the earlier snapshot, and
                // appends one new timeline per unknown schema.
                var localStoreTimelines = settingsUpdater.GetLocalStoreTimelines().Concat(availableChangeLogSchema.Where(schema => !knownTimelines.Timelines.Contains(schema.Type.Name, StringComparer.OrdinalIgnoreCase)).Select(schema => LocalStoreTimeline.Create(schema.Type.Name))).ToArray();

                var settingsServer = settingsUpdater.GetServer();
                // Returning here disposes the updater without committing, so the local timeline
                // additions are discarded too.
                if (settingsServer == null)
                {
                    return;
                }

                // Both extra timelines are appended after the server's existing entries.
                var timelines = settingsServer.Timelines.Concat(new[] { new SettingsServerTimeline(ChangeLogSchemas.Application.Type.Name, TimelineHome.Device) });

                var settingsServerTimelines = timelines
                    .Concat(new[] { new SettingsServerTimeline(ChangeLogSchemas.ComputerUsage.Type.Name, TimelineHome.Device) });

                settingsUpdater.SetLocalStoreTimelines(localStoreTimelines);
                settingsServer = settingsServer.SetTimelines(settingsServerTimelines.ToArray());
                settingsUpdater.SetServer(settingsServer);

                // Nothing is saved before this point.
                await settingsUpdater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
