using System;
using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.Client.Android.Providers.Poi.Google
{
    /// <summary>
    /// Where the Google web API is and the key it is called with, from the settings.
    /// </summary>
    public class ApiConfiguration
    {
        private readonly GlobalAppSettings appSettings;

        public ApiConfiguration(GlobalAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        public Uri GoogleApiUrl => new Uri(appSettings.GetSnapshot().Get<string>(AppSettingsNames.GoogleApiUrl));

        public string GoogleApiKey => appSettings.GetSnapshot().Get<string>(AppSettingsNames.GoogleApiKey);
    }
}
