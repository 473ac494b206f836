/*
 * Timestamped position fix with its accuracy. Changes produce new events rather than altering the
 * existing one.
 */
using System;

namespace CyveTor.Places.Models
{
	public class PositionDetectionEvent : ILocationEvent
	{
		DateTime utcTimestamp;
		GeoPoint location;
		double accuracy;

		public DateTime UtcTimestamp
		{
			get { return utcTimestamp; }
			private set { utcTimestamp = value; }
		}
		
		public GeoPoint Location
		{
			get { return this.location; }
			private set { this.location = value; }
		}
		
		public double Accuracy
		{
			get { return this.accuracy; }
			private set { this.accuracy = value; }
		}
		
		public PositionDetectionEvent(DateTime utcTimestamp, GeoPoint location, double accuracy)
		{
			UtcTimestamp = utcTimestamp;
			Location = location;
			Accuracy = accuracy;
		}

		/// <summary>
		/// Equality here looks only at Location and ignores time and accuracy.
		/// </summary>
		private bool Equals(PositionDetectionEvent other)
		{
			return Location.Equals(other.Location);
		}
		
		/// <summary>
		/// Keeps the same GeoPoint instance and accuracy and changes only the timestamp.
		/// </summary>
		public PositionDetectionEvent Clone(DateTime utcTimestamp)
		{
			return new PositionDetectionEvent(utcTimestamp, Location, Accuracy);
		}

		/// <summary>
		/// The timestamp comes from detectionEvent, not from this instance. Only the location and
		/// accuracy come from the other arguments.
		/// </summary>
		public PositionDetectionEvent WithUpdatedLocation(PositionDetectionEvent detectionEvent, GeoPoint geoPoint, double accuracy)
		{
			return new PositionDetectionEvent(detectionEvent.UtcTimestamp, geoPoint, accuracy);
		}
	}
}
