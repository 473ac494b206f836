using System.Collections.Concurrent;
using System.Threading;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.Client.ErrorCodeHandling
{
    /// <summary>
    /// Help for error codes, asked from the server once per code and culture.
    /// </summary>
    public class ErrorCodeResourceCache
    {
        private readonly GlobalAppSettings _appSettings;
        private readonly ServerHttpClientFactory _clientFactory;
        private readonly ConcurrentDictionary<string, ErrorCodeResource> _help = new ConcurrentDictionary<string, ErrorCodeResource>();

        public ErrorCodeResourceCache(GlobalAppSettings appSettings, ServerHttpClientFactory clientFactory)
        {
            _appSettings = appSettings;
            _clientFactory = clientFactory;
        }

        /// <summary>The help, or null when the server has none for the code.</summary>
        public ErrorCodeResource GetHelp(ErrorCodeFilter filter, string culture)
        {
            var key = filter.ErrorCode + "|" + culture + "|" + filter.LicenseType;
            if (_help.TryGetValue(key, out var help))
            {
                return help;
            }

            var server = _appSettings.GetSnapshot().GetServer();
            if (server == null)
            {
                return null;
            }

            using (var client = _clientFactory.CreateHttpClient(server.Url, server.Credentials, server.DefaultRequestHeaders))
            {
                var resource = client.GetErrorCodeHelpAsync(filter.ErrorCode, culture, filter.ClientName, filter.LicenseType, CancellationToken.None).Result;
                help = resource == null ? null : new ErrorCodeResource(resource.Message, resource.HelpUrl);
            }

            return _help[key] = help;
        }
    }
}
