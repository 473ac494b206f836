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
				return (Lat.GetHashCode() * 397) ^ Lon.GetHashCode();
			}
		}

		public override string ToString()
		{
			return $"{nameof (Lat)}: {Lat}, {nameof (Lon)}: {Lon}";
		}
	}
}
