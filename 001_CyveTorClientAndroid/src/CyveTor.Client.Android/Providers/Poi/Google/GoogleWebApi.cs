using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

namespace CyveTor.Client.Android.Providers.Poi.Google
{
    /// <summary>
    /// The Google Places nearby search: the places around a point.
    /// </summary>
    public class GoogleWebApi
    {
        private const int SearchRadiusInMeters = 100;

        private readonly ApiConfiguration apiConfiguration;
        private readonly HttpClient httpClient;

        public GoogleWebApi(ApiConfiguration apiConfiguration)
        {
            this.apiConfiguration = apiConfiguration;
            httpClient = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback });
        }

        public bool ServerCertificateCustomValidationCallback(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// The search's status, the places found and the token of the next page of them.
        /// </summary>
        public async Task<(string status, IEnumerable<T> results, string nextPageToken)> GetResponseAsync<T>(LatLngPoint point, string pageToken, CancellationToken cancellationToken)
        {
            var query = string.Format(CultureInfo.InvariantCulture, "maps/api/place/nearbysearch/json?location={0},{1}&radius={2}&key={3}",
                point.Lat, point.Lng, SearchRadiusInMeters, System.Uri.EscapeDataString(apiConfiguration.GoogleApiKey ?? string.Empty));
            if (pageToken != null)
                query += "&pagetoken=" + System.Uri.EscapeDataString(pageToken);

            using (var response = await httpClient.GetAsync(new System.Uri(apiConfiguration.GoogleApiUrl, query), cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var answer = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                var results = answer["results"]?.ToObject<T[]>() ?? new T[0];
                return ((string)answer["status"], results, (string)answer["next_page_token"]);
            }
        }
    }
}
