using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.HttpRequestSending
{
    public interface IHttpRequestSender : IDisposable
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
