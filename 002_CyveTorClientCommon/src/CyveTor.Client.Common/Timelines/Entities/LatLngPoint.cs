/*
 * An immutable latitude/longitude pair with value equality on exact coordinates.
 */
using System;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
	public class LatLngPoint
	{
		public double Lat { get; }
		public double Lng { get; }

		public LatLngPoint(double lat, double lng)
		{
			Lat = lat;
			Lng = lng;
		}

		protected bool Equals(LatLngPoint other)
		{
			// Comparison is exact with no tolerance. double.Equals treats NaN as equal to NaN.
			return Lat.Equals(other.Lat) && Lng.Equals(other.Lng);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((LatLngPoint) obj);
		}

		public override int GetHashCode() => (this.Lat.GetHashCode() * 397) ^ this.Lng.GetHashCode();
	}
}
