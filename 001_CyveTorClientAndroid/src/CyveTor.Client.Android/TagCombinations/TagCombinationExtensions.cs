using System;
using System.Linq;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Tags;
using CyveTor.Client.TagCombinations;

namespace CyveTor.Client.Android.TagCombinations
{
    public static class TagCombinationExtensions
    {
        /// <summary>
        /// Splits the combination into single tags in one casing before checking.
        /// </summary>
        public static void AssertTagCombinationApproved(this TagCombinationList tagCombinationList, string tagCombination)
        {
            AssertTagCombinationApproved(tagCombinationList, TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(tagCombination));
        }

        /// <summary>
        /// Throws ArgumentException when the combinations are null, or when no approved
        /// combination's display key begins the given tags' key, compared ordinally ignoring case.
        /// </summary>
        public static void AssertTagCombinationApproved(this TagCombinationList tagCombinationList, string[] tags)
        {
            var tagCombinationListTagCombinations = tagCombinationList.TagCombinations;
            if (tagCombinationListTagCombinations == null)
            {
                throw new ArgumentException("Tag combination list information is not supported.");
            }

            // An empty list restricts nothing, so any tags pass.
            if (!tagCombinationListTagCombinations.Any())
            {
                return;
            }

            var tagDisplayKeys = TagUtil.GetDisplayKeyWithoutLabels(tags);
            if (tagCombinationListTagCombinations.Any(x => tagDisplayKeys.StartsWith(TagUtil.GetDisplayKeyWithoutLabels(x.Tags), StringComparer.OrdinalIgnoreCase)))
            {
                return;
            }

            throw new ArgumentException("Specified tag combination is not a part of the approved combination.");
        }
    }
}
