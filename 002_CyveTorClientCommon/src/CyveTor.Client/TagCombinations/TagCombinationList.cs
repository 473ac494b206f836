using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Shared.Tags;

namespace CyveTor.Client.TagCombinations
{
    public class TagCombination
    {
        public TagCombination(string[] tags)
        {
            Tags = tags;
        }

        public string[] Tags { get; }
    }

    /// <summary>
    /// Tag combinations the user picks from; when it has any, the tags used are to start like one of them.
    /// </summary>
    public class TagCombinationList
    {
        public TagCombinationList(string name, IEnumerable<TagCombination> tagCombinations)
        {
            Name = name;
            TagCombinations = tagCombinations.ToList();
        }

        public string Name { get; }

        public List<TagCombination> TagCombinations { get; }
    }

    /// <summary>
    /// The tag combination lists of the user, as the server last gave them.
    /// </summary>
    public class TagCombinationListCache
    {
        public TagCombinationList[] TagCombinationLists { get; set; } = new TagCombinationList[0];
    }

    public static class TagCombinationListService
    {
        /// <summary>
        /// Adds the combination to the list unless the list has it.
        /// </summary>
        public static void RegisterGroup(TagCombinationList tagCombinationList, string tagCombination)
        {
            var tags = TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(tagCombination);
            lock (tagCombinationList.TagCombinations)
            {
                if (!tagCombinationList.TagCombinations.Any(c => c.Tags.SequenceEqual(tags, StringComparer.OrdinalIgnoreCase)))
                {
                    tagCombinationList.TagCombinations.Add(new TagCombination(tags));
                }
            }
        }
    }
}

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
