namespace Oblatix.CyveTor.Shared.Tags
{
    using System;
    using System.Linq;

    using Oblatix.CyveTor.Shared.Tags.Labels;

    /// <summary>
    /// Tag combinations: tags separated by commas, such as "Client, Project, #billable".
    /// </summary>
    public static class TagUtil
    {
        public const char Separator = ',';

        /// <summary>
        /// The tags of a combination, trimmed, each once whatever its casing (the first casing is kept).
        /// </summary>
        public static string[] GetAllSingleTagsInSingleCasingFromTagCombination(string tagCombination)
        {
            return (tagCombination ?? string.Empty)
                .Split(Separator)
                .Select(tag => tag.Trim())
                .Where(tag => tag.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// The tags that are not labels.
        /// </summary>
        public static string[] GetDisplayKeyWithoutLabels(string[] tags) => tags.Where(tag => !TagLabels.IsLabel(tag)).ToArray();

        /// <summary>
        /// The single tags of the tags (or combinations) given, joined for display; empty when they hold no tag.
        /// </summary>
        public static string GetDisplayName(params string[] tags) => string.Join(Separator + " ", GetAllSingleTagsInSingleCasingFromTagCombination(string.Join(Separator.ToString(), tags)));

        public static string GetTagCombinationDisplayName(string tagCombination)
        {
            return GetDisplayName(GetDisplayKeyWithoutLabels(GetAllSingleTagsInSingleCasingFromTagCombination(tagCombination)));
        }

        /// <summary>
        /// The color of a combination: its own, else that of its first group whose color is not skipped.
        /// </summary>
        public static string GetColor<T>(string combinationColor, T[] groups, Func<T, string> getColor, Func<T, bool?> skipColor)
        {
            if (!string.IsNullOrEmpty(combinationColor))
            {
                return combinationColor;
            }

            return groups.Where(group => skipColor(group) != true).Select(getColor).FirstOrDefault(color => !string.IsNullOrEmpty(color));
        }
    }
}
