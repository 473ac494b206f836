namespace Oblatix.CyveTor.Shared.DeviceInformation
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Android.OS;

    using Oblatix.CyveTor.Shared.AppSettings;

    /// <summary>
    /// Reads the device from Android; the environment id is made once and kept in the settings.
    /// </summary>
    public class AndroidDeviceInfoReader : IDeviceInfoReader
    {
        private const string EnvironmentIdSettingName = "device.environmentId";

        private readonly GlobalAppSettings _appSettings;

        public AndroidDeviceInfoReader(GlobalAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public async Task<DeviceInfo> GetDeviceInfoAsync(CancellationToken cancellationToken)
        {
            var environmentId = _appSettings.GetSnapshot().Get<string>(EnvironmentIdSettingName);
            if (environmentId == null)
            {
                using (var updater = await _appSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(false))
                {
                    environmentId = updater.Get<string>(EnvironmentIdSettingName) ?? Guid.NewGuid().ToString("N");
                    updater.Update(EnvironmentIdSettingName, environmentId);
                    await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
            }

            return new DeviceInfo(environmentId, Build.Manufacturer + " " + Build.Model, Build.Device);
        }
    }
}
