/*
 * Axis-aligned latitude and longitude box given by its north-east and south-west corners, with a
 * containment test and a factory that builds a box around a point.
 */
using System;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class GeoRect
	{
		GeoPoint northEast;
		GeoPoint southWest;

		public GeoPoint NorthEast
		{
			get { return northEast; }
			set { northEast = value; }
		}
		
		public GeoPoint SouthWest
		{
			get { return this.southWest; }
			set { this.southWest = value; }
		}

		public GeoPoint[] BothPoints
		{
			get { return new [] {NorthEast, SouthWest}; }
		}

		public GeoRect(GeoPoint northEast, GeoPoint southWest)
		{
			this.NorthEast = northEast;
			this.SouthWest = southWest;
		}
		
		internal bool Contains(GeoPoint point)
		{
			// Bounds are inclusive. The test assumes NorthEast holds the larger latitude and
			// longitude.
			return NorthEast.Lat >= point.Lat && NorthEast.Lon >= point.Lon && SouthWest.Lat <= point.Lat && SouthWest.Lon <= point.Lon; 
		}

		public static GeoRect GetBoundsFromPoint(GeoPoint point)
		{
			double latitudeRadius = PositionConstants.RadiusInMeters / (111.319 * 1000);
			// One degree of latitude is taken as 111.319 km, and a degree of longitude shrinks by
			// cos(latitude). Example: a 500 m radius gives ±0.00449° of latitude and, at 60°
			// latitude, ±0.00898° of longitude.
			double longitudeRadius = Math.Abs((PositionConstants.RadiusInMeters / 111.319 / 1000) / Math.Cos(point.Lat * Math.PI / 180));

			var northEast = new GeoPoint(point.Lat + latitudeRadius, point.Lon + longitudeRadius);
			var southWest = new GeoPoint(point.Lat - latitudeRadius, point.Lon - longitudeRadius);
			
			return new GeoRect(northEast, southWest);
		}
	}
}
