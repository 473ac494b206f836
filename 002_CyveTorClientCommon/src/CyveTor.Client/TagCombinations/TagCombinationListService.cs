using System;
using System.Linq;
using Oblatix.CyveTor.Shared.Tags;

namespace CyveTor.Client.TagCombinations
{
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
