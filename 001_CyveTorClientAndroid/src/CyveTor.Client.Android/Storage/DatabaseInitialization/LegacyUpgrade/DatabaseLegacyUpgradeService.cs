/*
 * Moves a legacy Settings.xml file from the application data folder into the global app settings
 * when the app starts. If that file exists, its first Server entry becomes the stored server, its
 * first CertificateFile value is read, and then the file is deleted. That certificate name is
 * written to the data export token key. If the file gave no name, the value already stored under
 * that key is written back instead. Each write opens its own updater and commits it before the
 * updater is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Synchronization;

namespace CyveTor.Client.Android.Storage.DatabaseInitialization.LegacyUpgrade
{
    public class DatabaseLegacyUpgradeService : IStartupService
    {
        private readonly GlobalAppSettings appSettings;

        public DatabaseLegacyUpgradeService(GlobalAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        /// <summary>
        /// Reports success whenever the upgrade finishes; any exception from reading, committing or
        /// deleting reaches the caller instead.
        /// </summary>
        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            await UpgradeAsync(cancellationToken).ConfigureAwait(false);
            return StartupServiceStartResult.Success;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public async Task UpgradeAsync(CancellationToken cancellationToken)
        {
            // Lazy means a snapshot is taken only when the legacy file supplies no certificate
            // name, so it reads the settings after the file's server section was committed.
            var lazySnapshot = new Lazy<IGlobalAppSettingsSnapshot>(GetTemporarySnapshot);

            var certificateFileName = await TransferLegacyTokenFileNameToParticularSettingsAsync(GetTokenFileNamePath(), cancellationToken).ConfigureAwait(false);
            if (certificateFileName == null)
            {
                certificateFileName = lazySnapshot.Value.Get<string>("AppSettings.DataExport.SettingsTokenFileName");
            }

            // Example: there is no Settings.xml and nothing is stored under the key, so nothing is
            // written.
            if (certificateFileName == null)
            {
                return;
            }

            // When the name came from the stored setting, this writes that same value back under
            // the same key.
            await ImportLegacyCertificateFileAsync(certificateFileName, cancellationToken).ConfigureAwait(false);
        }

        private async Task<string> TransferLegacyTokenFileNameToParticularSettingsAsync(
            string tokenFileName, CancellationToken cancellationToken)
        {
            // Null here, or a file without a CertificateFile entry, makes the caller fall back to
            // the stored setting.
            if (!File.Exists(tokenFileName))
            {
                return null;
            }

            var settings = new LegacyReadonlyFileSettingsSource(tokenFileName).Settings;
            var settingsServerSection = settings.GetArray<ValueBag>("Server").FirstOrDefault();
            using (var updater = await appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                if (settingsServerSection != null)
                {
                    // Only the protected form of the third value is stored as the access token.
                    var accessToken = StorageUsernameProtector.Protect(settingsServerSection.ThirdValue);
                    updater.SetServer(
                        new SettingsServer(string.Empty,
                            settingsServerSection.FirstValue,
                            "rest/internal/login/getToken",
                            settingsServerSection.SecondValue,
                            accessToken,
                            null,
                            null,
                            null,
                            null,
                            false,
                            SettingsServerType.Classic,
                            ApproveServerTagsType.Always,
                            null,
                            null,
                            false));
                }

                // Commit runs even when the file has no Server section.
                await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            var certificateFileSection = settings.GetArray<ValueHolder>("CertificateFile").FirstOrDefault();
            var certificateFileName = certificateFileSection?.Value;

            // The file is deleted only after the commit succeeds, so a failure before this leaves
            // it in place and the upgrade runs again at the next start.
            File.Delete(tokenFileName);
            return certificateFileName;
        }

        private string GetTokenFileNamePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Settings.xml");
        }

        private async Task ImportLegacyCertificateFileAsync(string certificateFileName, CancellationToken cancellationToken)
        {
            using (var updater = await appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
            {
                updater.Update("AppSettings.DataExport.SettingsTokenFileName", certificateFileName);
                await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        private IGlobalAppSettingsSnapshot GetTemporarySnapshot()
        {
            return appSettings.GetSnapshot();
        }
    }
}
