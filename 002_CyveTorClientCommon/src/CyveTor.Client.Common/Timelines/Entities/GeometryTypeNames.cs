/*
 * Maps each geometry type to the field key used when reading and writing the location dictionary
 * in LatLngBoundaries.
 */
using CyveTor.Client.Common.Providers.TimelineSource.Locations;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

internal static class GeometryTypeNames
{
	public const string LocationKey = "location";
	public const string DisplayKey = "display";

	private static readonly System.Collections.Generic.Dictionary<LatLngGeometryType, string> map = new System.Collections.Generic.Dictionary<LatLngGeometryType, string>
	{
		{ LatLngGeometryType.Rectangle, Fields.Rectangle },
		{ LatLngGeometryType.Point, Fields.Line }
	};

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for any type other than Rectangle or
	/// Point.
	/// </summary>
	public static string ToKeyName(this LatLngGeometryType type)
	{
		return map[type];
	}
}
