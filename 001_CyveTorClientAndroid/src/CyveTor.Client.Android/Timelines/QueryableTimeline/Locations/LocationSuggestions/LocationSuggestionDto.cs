/*
 * Carries one suggestion record with coordinates, name, vicinity and a timestamp, as held in the
 * arrays of a LocationSuggestionDocument.
 */
using System;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
	public class LocationSuggestionDto
	{
		public double Lat { get; set; }

		public double Lng { get; set; }

		public string Name { get; set; }

		public string Vicinity { get; set; }

		/// <summary>
		/// The value is stored as passed, and nothing here converts it to UTC.
		/// </summary>
		public DateTime TimestampUtc { get; set; }

		public LocationSuggestionDto()
		{

		}

		public LocationSuggestionDto(double lat, double lng, string name, string vicinity, DateTime timestampUtc)
		{
			Lat = lat;
			Lng = lng;
			Name = name;
			Vicinity = vicinity;
			TimestampUtc = timestampUtc;
		}
	}
}
