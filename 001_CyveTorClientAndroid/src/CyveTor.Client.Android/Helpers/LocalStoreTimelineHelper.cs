/*
 * Adds, removes and looks up local-store timelines by schema name, ignoring case when removing
 * duplicates. Each result entry is rebuilt from its name with LocalStoreTimeline.Create.
 */
using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Timelines;

namespace CyveTor.Client.Android.Helpers
{
    public static class LocalStoreTimelineHelper
    {
        public static LocalStoreTimeline[] AddLocalStoreTimeline(LocalStoreTimeline[] localStoreTimelines, params LocalStoreTimeline[] newTimelines)
        {
            // Example: existing Work plus new work and Home. Union keeps Work, work and Home, then
            // the case-insensitive Distinct in ToLocalStoreTimelines leaves Work and Home, with
            // the first spelling winning.
            return localStoreTimelines.GetSchemaNames().Union(newTimelines.GetSchemaNames()).ToLocalStoreTimelines().ToArray();
        }

        public static LocalStoreTimeline[] RemoveLocalStoreTimeline(LocalStoreTimeline[] localStoreTimelines, params LocalStoreTimeline[] removedTimelines)
        {
            return localStoreTimelines.GetSchemaNames().Except(removedTimelines.GetSchemaNames()).ToLocalStoreTimelines().ToArray();
        }

        public static bool ContainsLocalStoreTimeline(LocalStoreTimeline[] localStoreTimelines, LocalStoreTimeline timeline)
        {
            // Compares schema names ignoring case, so WORK matches Work.
            return localStoreTimelines.GetSchemaNames().Contains(timeline.SchemaName, System.StringComparer.OrdinalIgnoreCase);
        }

        public static IEnumerable<string> GetSchemaNames(this IEnumerable<LocalStoreTimeline> localStoreTimelines)
        {
            // Names differing only in case are reduced to their first occurrence.
            return localStoreTimelines.Select(localStoreTimeline => localStoreTimeline.SchemaName).Distinct(System.StringComparer.OrdinalIgnoreCase);
        }

        private static IEnumerable<LocalStoreTimeline> ToLocalStoreTimelines(this IEnumerable<string> localStoreTimelines)
        {
            return localStoreTimelines.Distinct(System.StringComparer.OrdinalIgnoreCase).Select(LocalStoreTimeline.Create);
        }
    }
}
