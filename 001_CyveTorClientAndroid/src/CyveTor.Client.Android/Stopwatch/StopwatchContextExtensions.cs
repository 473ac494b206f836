using Oblatix.CyveTor.Shared.Tags;

namespace CyveTor.Client.Android.Stopwatch
{
    public static class StopwatchContextExtensions
    {
        /// <summary>
        /// The single tags of the context's tag combination.
        /// </summary>
        public static string[] GetTagNames(this StopwatchContext context) => TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(context.TagCombination);
    }
}
