using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.HttpRequestSending
{
    /// <summary>
    /// One HTTP client per credentials, shared by the senders it gives out. Every request is first checked
    /// against the restrictions; server certificates are checked by the process-wide validation callback.
    /// </summary>
    public class HttpRequestSenderCache
    {
        private readonly ConcurrentDictionary<object, HttpClient> _clients = new ConcurrentDictionary<object, HttpClient>();
        private readonly IHttpRequestRestrictionHandler _restrictionHandler;

        public HttpRequestSenderCache(IHttpRequestRestrictionHandler restrictionHandler)
        {
            _restrictionHandler = restrictionHandler;
        }

        public IHttpRequestSender Get(ICredentials credentials)
        {
            var key = credentials is NetworkCredential credential ? (credential.Domain, credential.UserName, credential.Password) : credentials ?? (object)string.Empty;
            return new Sender(_clients.GetOrAdd(key, _ => CreateClient(credentials)), _restrictionHandler);
        }

        private static HttpClient CreateClient(ICredentials credentials)
        {
            var handler = new HttpClientHandler
            {
                Credentials = credentials,
#pragma warning disable SYSLIB0014
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    ServicePointManager.ServerCertificateValidationCallback?.Invoke(request, certificate, chain, errors) ?? errors == SslPolicyErrors.None
#pragma warning restore SYSLIB0014
            };
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }

        private class Sender : IHttpRequestSender
        {
            private readonly HttpClient _client;
            private readonly IHttpRequestRestrictionHandler _restrictionHandler;

            public Sender(HttpClient client, IHttpRequestRestrictionHandler restrictionHandler)
            {
                _client = client;
                _restrictionHandler = restrictionHandler;
            }

            public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _restrictionHandler.AssertRestrictions();
                return _client.SendAsync(request, cancellationToken);
            }

            /// <summary>The client is shared: a sender has nothing of its own to release.</summary>
            public void Dispose()
            {
            }
        }
    }
}
