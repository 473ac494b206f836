/*
 * An immutable query activity that pairs a UTC time window and a group key with a LatLngBoundaries
 * location.
 */
using System;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage.Timelines.ChangeLogs;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Query
{
	public class PlaceQueriedActivity : ILocationQueriedActivity
	{
		public DateTime StartUtcTime { get; }
		public DateTime EndUtcTime { get; }
		public string GroupKey { get; }
		public LatLngBoundaries Location { get; }

		public PlaceQueriedActivity(DateTime startUtcTime,
			DateTime endUtcTime,
			string groupKey,
			LatLngBoundaries location)
		{
			this.StartUtcTime = startUtcTime;
			this.EndUtcTime = endUtcTime;
			this.GroupKey = groupKey;
			this.Location = location;
		}

		/// <summary>
		/// Returns a new instance with the given times and the same group key and location
		/// reference, so the original stays unchanged. The updated times are not checked against
		/// each other.
		/// </summary>
		public ILocationQueriedActivity WithUtcTimes(DateTime updatedStartUtcTime, DateTime updatedEndUtcTime)
		{
			return new PlaceQueriedActivity(updatedStartUtcTime, updatedEndUtcTime, this.GroupKey, this.Location);
		}

	}
}
