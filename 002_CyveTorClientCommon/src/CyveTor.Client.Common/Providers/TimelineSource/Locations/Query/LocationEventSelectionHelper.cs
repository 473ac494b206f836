/*
 * Helpers that shape a sequence of location activities for a query: they clip it to a time window,
 * drop trailing items until one of a chosen type ends it, and sort it by start time. EnsureLimit
 * relies on input already sorted by start, which EnsureOrdered provides.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Query
{
	public static class LocationEventSelectionHelper
	{
		public static IEnumerable<ILocationQueriedActivity> Cast(object[] sourceEvents, Func<object, ILocationQueriedActivity> castEvent)
		{
			return sourceEvents.Select(castEvent);	
		}
		
		/// <summary>
		/// Ignores nulls and returns the latest remaining value; callers here always pass a
		/// non-null first argument, so the set is never empty.
		/// </summary>
		internal static DateTime MaxNonNullTime(params DateTime?[] timeValues)
		{
			return timeValues
				.Where(v => v.HasValue)
				.Select(v => v.Value)
				.Max();
		}
		
		internal static DateTime MinNonNullTime(params DateTime?[] timeValues)
		{
			return timeValues
				.Where(v => v.HasValue)
				.Select(v => v.Value)
				.Min();
		}
		
		/// <summary>
		/// Input must be ordered by start, because both SkipWhile and TakeWhile stop at the first
		/// item that fails their test. Each kept event is then clamped to the window: with a window
		/// of 10:00 to 12:00, an event from 9:30 to 10:30 becomes 10:00 to 10:30.
		/// </summary>
		public static IEnumerable<ILocationQueriedActivity> EnsureLimit(this IEnumerable<ILocationQueriedActivity> events, DateTime? minEventTime, DateTime maxEventTime)
		{
			return events
				.SkipWhile(e =>
				{
					// With no lower bound, nothing is skipped, and MaxNonNullTime keeps the
					// event's own start.
					if (!minEventTime.HasValue)
						return false;

					return e.EndUtcTime <= minEventTime;
				})
				.TakeWhile(e => e.StartUtcTime < maxEventTime)
				.Select(e => e.WithUtcTimes(MaxNonNullTime(e.StartUtcTime, minEventTime), 
					MinNonNullTime(e.EndUtcTime, maxEventTime)));	
		}
		
		/// <summary>
		/// Walks from the end and discards items until the first one that is a T and passes the
		/// filter. A null filter accepts any T. If no item qualifies, the result is empty.
		/// </summary>
		public static IEnumerable<ILocationQueriedActivity> EnsureEndsWith<T>(this IEnumerable<ILocationQueriedActivity> events, Func<T, bool> additionalFilter = null) where T : ILocationQueriedActivity
		{
			return events
				.Reverse()
				.SkipWhile(e => false == (e is T group && (additionalFilter?.Invoke(group) ?? true)))
				.Reverse();
		}
		
		public static IEnumerable<ILocationQueriedActivity> EnsureOrdered(this IEnumerable<ILocationQueriedActivity> events)
		{
			return events
				.OrderBy(e => e.StartUtcTime);
		}
	}
}
