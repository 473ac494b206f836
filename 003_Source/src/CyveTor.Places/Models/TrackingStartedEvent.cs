/*
 * Immutable record of tracking starting at a UTC time, with the priority and interval it was
 * started with. The type only stores these values and does no checking or conversion.
 */
using System;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class TrackingStartedEvent : ILocationEvent
	{
		readonly DateTime utcTimestamp;
		readonly int priority;
		readonly long interval;

		public DateTime UtcTimestamp
		{
			get { return this.utcTimestamp; }
		}
		
		public int Priority
		{
			get { return this.priority; }
		}
		
		public long Interval
		{
			get { return this.interval; }
		}

		public TrackingStartedEvent(DateTime utcTimestamp, int priority, long interval)
		{
			this.utcTimestamp = utcTimestamp;
			this.priority = priority;
			this.interval = interval;
		}
	}
}
