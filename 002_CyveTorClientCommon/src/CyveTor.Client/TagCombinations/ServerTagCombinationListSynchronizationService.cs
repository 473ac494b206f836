using System.Linq;

namespace CyveTor.Client.TagCombinations.ServerTagCombinations
{
    using System.Threading;
    using System.Threading.Tasks;
    using CyveTor.Client.ServerCommunication;
    using CyveTor.Client.Synchronization;
    using Oblatix.CyveTor.Shared.AppSettings;

    /// <summary>
    /// Pulls the tag combination lists from the server into the cache.
    /// </summary>
    public class ServerTagCombinationListSynchronizationService
    {
        private readonly GlobalAppSettings _appSettings;
        private readonly ServerHttpClientFactory _clientFactory;
        private readonly TagCombinationListCache _cache;

        public ServerTagCombinationListSynchronizationService(GlobalAppSettings appSettings, ServerHttpClientFactory clientFactory, TagCombinationListCache cache)
        {
            _appSettings = appSettings;
            _clientFactory = clientFactory;
            _cache = cache;
        }

        public async Task SynchronizeAsync()
        {
            var server = _appSettings.GetSnapshot().GetServer();
            if (server == null)
            {
                return;
            }

            using (var client = _clientFactory.CreateHttpClient(server.Url, server.Credentials, server.DefaultRequestHeaders))
            {
                var lists = await client.GetTagCombinationListsAsync(CancellationToken.None).ConfigureAwait(false);
                _cache.TagCombinationLists = lists.Select(l => new TagCombinationList(l.Name, l.TagCombinations.Select(tags => new TagCombination(tags)))).ToArray();
            }
        }
    }
}
