/*
 * Narrows streams of timeline created or deleted events to those whose schema type name matches
 * one of the given names. Both Filter overloads use the private IsAnyOf check, which compares
 * Schema.Type.Name with ordinal rules that ignore case.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public static class TimelineObservableExtensions
    {
        public static IObservable<TimelineCreatedEvent> Filter
            (this IObservable<TimelineCreatedEvent> observable, params string[] schemaNames)
        {
            return observable.Where(x => x.TimelineInfo.IsAnyOf(schemaNames));
        }

        public static IObservable<TimelineDeletedEvent> Filter
            (this IObservable<TimelineDeletedEvent> observable, params string[] schemaNames)
        {
            return observable.Where(x => x.TimelineInfo.IsAnyOf(schemaNames));
        }

        /// <summary>
        /// For example, a schema type named Tags passes a filter given "TAGS", because case is
        /// ignored.
        /// </summary>
        private static bool IsAnyOf(this TimelineInfo timelineInfo, params string[] schemaNames)
        {
            return timelineInfo
                .Schema
                .Type
                .Name
                .IsAnyOf(StringComparer.OrdinalIgnoreCase, schemaNames);
        }
    }
}
