/*
 * Adds, removes and checks server timelines in an array, treating two entries as the same when
 * both SchemaName and Home are equal under ==. The arrays are replaced, never edited in place.
 */
using System.Linq;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Synchronization;

namespace CyveTor.Client.Android.Helpers
{
    public static class ServerTimelineHelper
    {
        public static SettingsServerTimeline[] AddServerTimeline(this SettingsServerTimeline[] serverTimelines,
            SettingsServerTimeline timeline)
        {
            var sameTimeline =
                serverTimelines.Any(t => t.SchemaName == timeline.SchemaName && t.Home == timeline.Home);
            // Returns the input array instance unchanged when a match exists; otherwise it returns
            // a new array one entry longer.
            if (!sameTimeline)
            {
                var list = serverTimelines.ToList();
                list.Add(timeline);

                return list.ToArray();
            }

            return serverTimelines;
        }

        public static SettingsServerTimeline[] RemoveServerTimeline(this SettingsServerTimeline[] serverTimelines,
            SettingsServerTimeline timeline)
        {
            // The query is lazy and reads the original array, not the list it removes from.
            var removedTimeline = serverTimelines.Where(t => t.SchemaName == timeline.SchemaName &&
                                                             t.Home == timeline.Home);

            var list = serverTimelines.ToList();

            list.RemoveRange(removedTimeline);

            // Always a new array, even when nothing matched.
            return list.ToArray();
        }

        public static bool ContainsServerTimeline(SettingsServerTimeline[] serverTimelines,
            SettingsServerTimeline timeline)
        {
            var containsTimeline =
                serverTimelines.Any(t => t.SchemaName == timeline.SchemaName && t.Home == timeline.Home);

            return containsTimeline;
        }
    }
}
