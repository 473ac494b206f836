using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.ServerCommunication.V2.Resources;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Storage.ServerCommunication;
using Newtonsoft.Json;
using Oblatix.CyveTor.Shared.Json;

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

    public class ServerResponse<T>
    {
        public ServerResponse(T resource)
        {
            Resource = resource;
        }

        public T Resource { get; }
    }

    /// <summary>
    /// The CyveTor server's HTTP API: timelines and their change logs (v3), client state, tag combinations and error help (v2).
    /// A failure the server explains with an error code is thrown as an ErrorCodeException.
    /// </summary>
    public class ServerHttpClient : IDisposable
    {
        private readonly Uri _baseUri;
        private readonly IHttpRequestSender _sender;
        private readonly IReadOnlyDictionary<string, string> _headers;

        public ServerHttpClient(Uri baseUri, IHttpRequestSender sender, IReadOnlyDictionary<string, string> headers)
        {
            _baseUri = baseUri;
            _sender = sender;
            _headers = headers ?? new Dictionary<string, string>();
        }

        public async Task<ServerResponse<V3TimelinesResource>> GetTimelinesAsync(string startChangeset, bool skipSharedTimelines, string environmentId, string schemaType, CancellationToken cancellationToken)
        {
            var query = "api/v3/timelines?environmentId=" + Uri.EscapeDataString(environmentId ?? string.Empty) + "&schemaType=" + Uri.EscapeDataString(schemaType ?? string.Empty)
                        + "&skipSharedTimelines=" + skipSharedTimelines.ToString().ToLowerInvariant() + (startChangeset == null ? string.Empty : "&startChangeset=" + Uri.EscapeDataString(startChangeset));
            return new ServerResponse<V3TimelinesResource>(await SendAsync<V3TimelinesResource>(HttpMethod.Get, query, null, cancellationToken).ConfigureAwait(false));
        }

        /// <summary>The timeline, or null when the server has none of the key.</summary>
        public Task<V3TimelineResource> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken)
        {
            return SendAsync<V3TimelineResource>(HttpMethod.Get, "api/v3/timelines/" + Uri.EscapeDataString(timelineKey), null, cancellationToken, allowNotFound: true);
        }

        public Task<V3TimelineResource> CreateTimelineAsync(V3TimelineResource timeline, CancellationToken cancellationToken)
        {
            return SendAsync<V3TimelineResource>(HttpMethod.Post, "api/v3/timelines", timeline, cancellationToken);
        }

        public async Task<HttpResponseMessage> DeleteTimelineAsync(string timelineKey, CancellationToken cancellationToken)
        {
            var response = await SendRawAsync(HttpMethod.Delete, "api/v3/timelines/" + Uri.EscapeDataString(timelineKey), null, cancellationToken).ConfigureAwait(false);
            await EnsureSuccessAsync(response).ConfigureAwait(false);
            return response;
        }

        /// <summary>The public changes of the master after the sequence, at most count of them.</summary>
        public Task<V3ChangesResource> GetChangesAsync(string timelineKey, long afterSequence, int count, CancellationToken cancellationToken)
        {
            return SendAsync<V3ChangesResource>(HttpMethod.Get, "api/v3/timelines/" + Uri.EscapeDataString(timelineKey) + "/changes?after=" + afterSequence.ToString(CultureInfo.InvariantCulture) + "&count=" + count.ToString(CultureInfo.InvariantCulture), null, cancellationToken);
        }

        /// <summary>Gives the master changes made on this device; the server answers with the public ids it gave them.</summary>
        public Task<V3PushResultResource> PushChangesAsync(string timelineKey, V3ChangeResource[] changes, CancellationToken cancellationToken)
        {
            return SendAsync<V3PushResultResource>(HttpMethod.Post, "api/v3/timelines/" + Uri.EscapeDataString(timelineKey) + "/changes", new V3ChangesResource { Changes = changes }, cancellationToken);
        }

        public Task<HttpResponseMessage> PublishClientStateAsync(ClientStateResource clientState, CancellationToken cancellationToken)
        {
            return SendRawAsync(HttpMethod.Put, "api/v2/clientstate", clientState, cancellationToken);
        }

        public Task<TagCombinationListResource[]> GetTagCombinationListsAsync(CancellationToken cancellationToken)
        {
            return SendAsync<TagCombinationListResource[]>(HttpMethod.Get, "api/v2/tagcombinationlists", null, cancellationToken);
        }

        /// <summary>Help for an error code, or null when the server has none.</summary>
        public Task<ErrorCodeHelpResource> GetErrorCodeHelpAsync(string errorCode, string culture, string clientName, string licenseType, CancellationToken cancellationToken)
        {
            var query = "api/v2/errorcodes/" + Uri.EscapeDataString(errorCode) + "?culture=" + Uri.EscapeDataString(culture ?? string.Empty)
                        + "&client=" + Uri.EscapeDataString(clientName ?? string.Empty) + "&license=" + Uri.EscapeDataString(licenseType ?? string.Empty);
            return SendAsync<ErrorCodeHelpResource>(HttpMethod.Get, query, null, cancellationToken, allowNotFound: true);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string path, object body, CancellationToken cancellationToken, bool allowNotFound = false)
        {
            using (var response = await SendRawAsync(method, path, body, cancellationToken).ConfigureAwait(false))
            {
                if (allowNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return default(T);
                }

                await EnsureSuccessAsync(response).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), JsonSettings.Default);
            }
        }

        private Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, new Uri(_baseUri, path));
            foreach (var header in _headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings.Default), Encoding.UTF8, "application/json");
            }

            return _sender.SendAsync(request, cancellationToken);
        }

        private static async Task EnsureSuccessAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            ErrorResource error = null;
            try
            {
                error = JsonConvert.DeserializeObject<ErrorResource>(content);
            }
            catch (JsonException)
            {
            }

            if (error?.ErrorCode != null)
            {
                throw new ErrorCodeException(error.ErrorCode, error.Message, response.StatusCode);
            }

            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {content}", null, response.StatusCode);
        }

        public void Dispose() => _sender.Dispose();
    }

    public static class LinkRel
    {
        public const string TimelineSelf = "self";
    }
}

namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    using System.Linq;
    using global::Shared.Storage.Timelines.ChangeLogs.Schema;

    public class V3TimelinesResource
    {
        public V3TimelineResource[] Timelines { get; set; }
    }

    public class V3TimelineResource
    {
        public string TimelineKey { get; set; }
        public string UpdateProtocol { get; set; }

        /// <summary>The id of the last public change of the master, or null.</summary>
        public string LastChangeId { get; set; }

        public V3EnvironmentResource HomeEnvironment { get; set; }
        public V3SchemaResource Schema { get; set; }
        public V3LastUpdateResource LastUpdate { get; set; }
        public V3LinksResource Links { get; set; }
    }

    public class V3EnvironmentResource
    {
        public string EnvironmentId { get; set; }
    }

    public class V3SchemaResource
    {
        public string Name { get; set; }

        public SchemaType CreateSchemaType() => ChangeLogSchemas.FromName(Name).Type;
    }

    public class V3LastUpdateResource
    {
        public DateTime? UpdatedUtcTime { get; set; }
    }

    public class V3LinkResource
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }

    public class V3LinksResource : List<V3LinkResource>
    {
        public string Url(string rel) => this.FirstOrDefault(l => l.Rel == rel)?.Href;
    }

    public class V3ChangeResource
    {
        public string ChangeId { get; set; }
        public int EntityType { get; set; }
        public int EntityId { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }

    public class V3ChangesResource
    {
        public V3TimelineResource Timeline { get; set; }
        public V3ChangeResource[] Changes { get; set; }
    }

    public class V3CommittedChangeResource
    {
        public string PrivateChangeId { get; set; }
        public string PublicChangeId { get; set; }
    }

    public class V3PushResultResource
    {
        public V3TimelineResource Timeline { get; set; }
        public V3CommittedChangeResource[] Committed { get; set; }
    }
}

namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class ClientStateResource
    {
        public ClientEnvironmentResource ClientEnvironment { get; set; }
        public StopwatchStateResource StopwatchState { get; set; }
    }

    public class ClientEnvironmentResource
    {
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string DatabaseId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceSystemName { get; set; }
        public string OperatingSystem { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string OperatingSystemPlatform { get; set; }
        public string DotNetVersion { get; set; }
        public string DeviceAddress { get; set; }
    }

    public class StopwatchStateResource
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset StartTime { get; set; }
    }

    public class TagCombinationListResource
    {
        public string Name { get; set; }
        public string[][] TagCombinations { get; set; }
    }

    public class ErrorCodeHelpResource
    {
        public string Message { get; set; }
        public string HelpUrl { get; set; }
    }

    public class ErrorResource
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}

namespace CyveTor.Client.Storage.ServerCommunication
{
    /// <summary>
    /// A failure the server explained with an error code.
    /// </summary>
    public class ErrorCodeException : Exception
    {
        public ErrorCodeException(string errorCode, string message, HttpStatusCode statusCode) : base(message ?? errorCode)
        {
            ErrorCode = errorCode;
            StatusCode = statusCode;
        }

        public string ErrorCode { get; }

        public HttpStatusCode StatusCode { get; }
    }

    public enum CyveTorAuthenticationStatus
    {
        UnsupportedAuth
    }

    public class CyveTorAuthenticationException : Exception
    {
        public CyveTorAuthenticationException(CyveTorAuthenticationStatus authenticationStatus, string message) : base(message)
        {
            AuthenticationStatus = authenticationStatus;
        }

        public CyveTorAuthenticationStatus AuthenticationStatus { get; }
    }
}
