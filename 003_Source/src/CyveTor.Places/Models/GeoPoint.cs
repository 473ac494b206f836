/*
 * Immutable latitude and longitude pair in degrees, with value equality and a spherical distance
 * calculation.
 */
using System;

namespace CyveTor.Places.Models
{
	public class GeoPoint
	{
		double lat;
		double lon;

		public double Lat { get { return this.lat; } private set { this.lat = value; } }
		public double Lon { get { return this.lon; } private set { this.lon = value; } }

		public GeoPoint(double lat, double lon)
		{
			Lat = lat;
			Lon = lon;
		}
		
		protected bool Equals(GeoPoint other)
		{
			return Lat.Equals(other.Lat) && Lon.Equals(other.Lon);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((GeoPoint) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Equals compares both coordinates exactly, so equal points give equal hashes. The
				// multiply by 397 keeps swapped coordinates from colliding trivially.
				return (Lat.GetHashCode() * 397) ^ Lon.GetHashCode();
			}
		}

		/// <summary>
		/// Great-circle distance in metres (haversine on a sphere of the earth's mean radius).
		/// </summary>
		public double DistanceTo(GeoPoint other)
		{
			const double earthRadius = 6371008.8;
			double toRadians = Math.PI / 180;
			double dLat = (other.Lat - Lat) * toRadians, dLon = (other.Lon - Lon) * toRadians;
			double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Lat * toRadians) * Math.Cos(other.Lat * toRadians) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			// Clamping to 1 stops rounding from pushing Asin out of its domain. Example: points
			// one degree of latitude apart on one meridian give dLat ≈ 0.017453 and h ≈ 7.615e-5,
			// for a distance of about 111,195 m.
			return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
		}

		public override string ToString()
		{
			return $"{nameof (Lat)}: {Lat}, {nameof (Lon)}: {Lon}";
		}
	}
}
