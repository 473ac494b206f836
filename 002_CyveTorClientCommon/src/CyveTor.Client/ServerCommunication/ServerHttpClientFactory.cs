using System;
using System.Collections.Generic;
using System.Net;
using CyveTor.Client.HttpRequestSending;

namespace CyveTor.Client.ServerCommunication
{
    public class ServerHttpClientFactory
    {
        private readonly HttpRequestSenderCache _senderCache;

        public ServerHttpClientFactory(HttpRequestSenderCache senderCache)
        {
            _senderCache = senderCache;
        }

        public ServerHttpClient CreateHttpClient(string url, ICredentials credentials, IReadOnlyDictionary<string, string> defaultRequestHeaders)
        {
            return new ServerHttpClient(new Uri(url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/"), _senderCache.Get(credentials), defaultRequestHeaders);
        }
    }
}
