/*
 * An abstract base geometry that holds a type and a point array. Subclasses supply CreateSelf to
 * rebuild themselves from points. Equality requires the same runtime class and type, and point
 * arrays that IsEquivalentTo treats as equivalent or that are both null.
 */
using System;
using Oblatix.CyveTor.Shared;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
	public abstract class LatLngGeometry
	{
		public LatLngGeometryType Type { get; }
		public LatLngPoint[] Points { get; }

		public LatLngGeometry(LatLngGeometryType type, LatLngPoint[] points)
		{
			Type = type;
			Points = points;
		}

		public LatLngBoundaries CreateBoundaryFromGeometry(LatLngPointGeometry displayPoint)
		{
			// Rebuilds this geometry through the subclass and wraps it as the only boundary, with
			// the given display point.
			var geometry = CreateSelf(this.Points);
			return LatLngBoundaries.Create(new[] { geometry }, displayPoint);
		}

		public abstract LatLngGeometry CreateSelf(LatLngPoint[] points);

		protected bool Equals(LatLngGeometry other)
		{
			return Type == other.Type && (Points?.IsEquivalentTo(other.Points) ?? other.Points == null);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((LatLngGeometry) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Only the type and point count feed the hash, so geometries with different
				// coordinates but the same count hash the same.
				return ((int) Type * 397) ^ (Points != null ? Points.Length : 0);
			}
		}
	}
}
