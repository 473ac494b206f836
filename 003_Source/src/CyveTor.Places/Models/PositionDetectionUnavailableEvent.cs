/*
 * Records the moment a position could not be obtained. It carries only its UTC timestamp, which is
 * also the sole basis of its private equality check.
 */
using System;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class PositionDetectionUnavailableEvent : ILocationEvent
	{
		DateTime utcTimestamp;

		public DateTime UtcTimestamp
		{
			get { return utcTimestamp; }
			private set { utcTimestamp = value; }
		}

		public PositionDetectionUnavailableEvent(DateTime utcTimestamp)
		{
			UtcTimestamp = utcTimestamp;
		}

		private bool Equals(PositionDetectionUnavailableEvent other)
		{
			return UtcTimestamp.Equals(other.UtcTimestamp);
		}
	}
}
