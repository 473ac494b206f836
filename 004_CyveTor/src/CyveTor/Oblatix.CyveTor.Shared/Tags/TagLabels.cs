namespace Oblatix.CyveTor.Shared.Tags.Labels
{
    using System;
    using System.Linq;

    /// <summary>
    /// Labels are tags that mark a combination rather than name what was done; they start with '#'.
    /// </summary>
    public static class TagLabels
    {
        public const string Prefix = "#";
        public const string Billable = Prefix + "billable";

        public static bool IsLabel(string tag) => tag.StartsWith(Prefix, StringComparison.Ordinal);

        public static bool IsBillable(string tagCombination)
        {
            return TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(tagCombination).Any(tag => string.Equals(tag, Billable, StringComparison.OrdinalIgnoreCase));
        }
    }
}
