/*
 * Filters a boundary's geometries by type, keeping their original order.
 */
using System;
using System.Linq;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
	public static class LatLngBoundariesExtensions
	{
		public static LatLngGeometry[] GetGeometryOfType(this LatLngBoundaries boundaries, LatLngGeometryType type)
		{
			return boundaries.Boundaries.Where(e => e.Type == type).ToArray();
		}
	}
}
