namespace CyveTor.Client.Android.Providers.Poi.Google
{
    public static class BaseUrlProvider
    {
        /// <summary>
        /// The host (and port) the Google web API requests go to.
        /// </summary>
        public static string GetGoogleApiHost(ApiConfiguration apiConfiguration) => apiConfiguration.GoogleApiUrl.Authority;
    }
}
