/*
 * Moves settings from a legacy settings file in the data directory into the global app settings
 * when the app starts. If the file exists, its root keys are read through a read-only source, each
 * key and value is written into one settings updater along with a null under the legacy
 * source-info key, the batch is committed, and then the file is deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.StartupServices;
using Oblatix.CyveTor.Storage.Sources;

namespace CyveTor.Client.Android.Storage.DatabaseInitialization.DatabaseSettingsSourceUpgrade
{
    public class DatabaseSettingsSourceUpgradeService : IStartupService
    {
        readonly GlobalAppSettings m_appSettings;

        public DatabaseSettingsSourceUpgradeService(GlobalAppSettings appSettings)
        {
            m_appSettings = appSettings;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            await UpgradeDatabaseSettingsSourceAsync(cancellationToken).ConfigureAwait(false);
            // There is no startup result to report, so the default value is returned.
            return default(StartupServiceStartResult);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // The migration runs once during start, so there is nothing to stop.
            return Task.FromResult(false);
        }

        async Task UpgradeDatabaseSettingsSourceAsync(CancellationToken cancellationToken)
        {
            var databaseSettingsFilePath = Path.Combine(m_appSettings.GetSnapshot().DataDir(),
                LegacyDatabaseSettingsSourceDescriptor.LegacyDatabaseSettingsFileName);

            if (File.Exists(databaseSettingsFilePath))
            {
                DynamicSettings source = null;
                // The settings object is taken while the source is open and is used after the
                // source is disposed.
                using (var settingsSource = new LegacyReadonlyFileSettingsSource(databaseSettingsFilePath))
                {
                    source = settingsSource.Settings;
                }

                string[] sourceKeys = null;
                if (source != null)
                {
                    sourceKeys = source.GetAllRootKeys();
                }

                // A null or empty key set skips the update, but the file is still deleted below.
                if (sourceKeys != null && sourceKeys.Any())
                {
                    using (var updater = await m_appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
                    {
                        foreach (var sourceKey in sourceKeys)
                        {
                            var sourceValue = source.Get(sourceKey);
                            updater.Update(sourceKey, sourceValue);
                        }
                        updater.Update(LegacyDatabaseSettingsSourceDescriptor.SourceInfoKey, null);

                        // If the commit throws, the delete below is skipped and the file remains
                        // for the next start.
                        await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
                    }
                }

                File.Delete(databaseSettingsFilePath);
            }
        }
    }
}
