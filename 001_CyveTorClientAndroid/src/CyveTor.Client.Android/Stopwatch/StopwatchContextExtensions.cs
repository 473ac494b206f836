using System;
using Oblatix.CyveTor.Shared.Tags;

namespace CyveTor.Client.Android.Stopwatch
{
    public static class StopwatchContextExtensions
    {
        public static string GetTagCombination(this StopwatchContext context) => context.TagCombination;

        public static string GetNotes(this StopwatchContext context) => context.Notes;

        public static DateTimeOffset GetStartTime(this StopwatchContext context) => context.StartTime;

        /// <summary>
        /// The single tags of the context's tag combination.
        /// </summary>
        public static string[] GetTagNames(this StopwatchContext context) => TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(context.TagCombination);

        public static StopwatchContext WithTagCombination(StopwatchContext context, string tagCombination) => context.WithTagCombination(tagCombination);
    }
}
