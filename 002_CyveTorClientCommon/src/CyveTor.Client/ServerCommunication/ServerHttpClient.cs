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
}
