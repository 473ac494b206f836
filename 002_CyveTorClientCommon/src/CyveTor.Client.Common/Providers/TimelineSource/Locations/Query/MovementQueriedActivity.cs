/*
 * An immutable query result describing one movement between two times, tagged with a group key and
 * LatLngMovement data. Time clipping produces new instances rather than changing existing ones.
 */
using System;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Query
{
	public class MovementQueriedActivity : ILocationQueriedActivity
	{
		public MovementQueriedActivity(DateTime startUtcTime, DateTime endUtcTime, string groupKey, LatLngMovement movement)
		{
			StartUtcTime = startUtcTime;
			EndUtcTime = endUtcTime;
			GroupKey = groupKey;
			Movement = movement;
		}

		public DateTime StartUtcTime { get; }
		public DateTime EndUtcTime { get; }
		public string GroupKey { get; }
		public LatLngMovement Movement { get; }
		/// <summary>
		/// Returns a copy with the new times and the same key and movement, so a shared instance
		/// stays unchanged when EnsureLimit clamps it.
		/// </summary>
		public ILocationQueriedActivity WithUtcTimes(DateTime updatedStartUtcTime, DateTime updatedEndUtcTime)
		{
			return new MovementQueriedActivity(updatedStartUtcTime, updatedEndUtcTime, GroupKey, Movement);
		}
	}
}
