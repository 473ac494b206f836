/*
 * Builds a new BytesDownloader on each call, all from the single HttpRequestSenderCache passed in
 * here; each downloader takes its own request sender when it is created.
 */
using CyveTor.Client.HttpRequestSending;

namespace CyveTor.Client.Common.Providers.Poi
{
    public class IconHttpClientFactory
    {
        private readonly HttpRequestSenderCache httpRequestSenderCache;

        public IconHttpClientFactory(HttpRequestSenderCache httpRequestSenderCache)
        {
            this.httpRequestSenderCache = httpRequestSenderCache;
        }

        internal BytesDownloader CreateDownloader()
        {
            return new BytesDownloader(httpRequestSenderCache);
        }
    }
}
