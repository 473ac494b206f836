/*
 * Downloads the raw bytes behind a URL with a GET request. The request sender is taken from the
 * shared HttpRequestSenderCache once, with null credentials, at construction. It is reused for
 * each download and disposed together with this downloader.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.HttpRequestSending;

internal class BytesDownloader : IDisposable
{
    private readonly IHttpRequestSender httpRequestSender;

    public BytesDownloader(HttpRequestSenderCache httpRequestSenderCache)
    {
        httpRequestSender = httpRequestSenderCache.Get(default(ICredentials));
    }

    public async Task<byte[]> DownloadBytesAsync(string url, CancellationToken cancellationToken)
    {
        HttpResponseMessage response =
            await httpRequestSender.SendAsync(new HttpRequestMessage(HttpMethod.Get, url), cancellationToken)
                .ConfigureAwait(false);
        return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
    }

    public void Dispose()
    {
        httpRequestSender.Dispose();
    }
}
