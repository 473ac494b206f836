/*
 * Converts a stored location between an entity-value dictionary of invariant-culture coordinate
 * strings and typed geometries. Create(EntityValues) reads point strings, rectangle ring strings
 * and a display string, then builds geometries. CreateFieldValue writes them back under the same
 * keys, with the same Location outer key. GetGeometryOfType selects geometries by type when
 * writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Shared.Storage.Timelines.ChangeLogs;
using static CyveTor.Client.Common.Providers.TimelineSource.Locations.Fields;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
	public class LatLngBoundaries
	{

		public LatLngGeometry[] Boundaries { get; }
		public LatLngGeometry DisplayGeometry { get; }
		/// <summary>
		/// Null when the display geometry is not a point geometry.
		/// </summary>
		public LatLngPoint DisplayPoint => DisplayGeometry is LatLngPointGeometry point ? point.Point : null;

		[JsonConstructor]
		protected LatLngBoundaries(LatLngGeometry[] boundaries, LatLngGeometry displayGeometry)
		{
			this.Boundaries = boundaries;
			this.DisplayGeometry = displayGeometry;
		}

		public static LatLngBoundaries Create(LatLngGeometry[] boundaries, LatLngGeometry displayPoint)
		{
			return new LatLngBoundaries(boundaries, displayPoint);
		}

		public static LatLngBoundaries Create(EntityValues entityValues)
		{
			// A missing Location entry makes the whole result null rather than an empty boundary.
			var values = entityValues.GetValueOrDefault<IDictionary<string, object>>(Location, null);
			if (values == null)
			{
				return null;
			}
			var locationValues = new EntityValues(values);
			var locations = new List<LatLngGeometry>();
			// Each rectangle string is a ring such as "1.5,2;3,4", split on ';' into points and
			// then on ',' into numbers. An absent key yields no rectangles.
			var rectangles = locationValues.GetArrayOrDefault<string>(LatLngGeometryType.Rectangle.ToKeyName(), Enumerable.Empty<string>().ToArray())
				.Select(ParseRing)
				.ToArray();
			var points = locationValues.GetArrayOrDefault<string>(LatLngGeometryType.Point.ToKeyName(), Enumerable.Empty<string>().ToArray())
				.Select(ParseCoordinates)
				.ToArray();
			// The display value is a single "lat,lng" string, always wrapped as a point geometry
			// below.
			var displayPointArray = ParseCoordinates(locationValues.GetValueOrDefault<string>(Display, null));

			// Points are added before rectangles, so Boundaries lists point geometries first. The
			// writer looks them up by type, so this order is not needed to write them back.
			if (points.Any())
			{
				locations.AddRange(ToPointGeometries(points));
			}

			if (rectangles.Any())
			{
				locations.AddRange(ToRectangleGeometries(rectangles));
			}

			// Wrapping one coordinate pair and calling Single gives exactly one display geometry.
			return new LatLngBoundaries(locations.ToArray(), ToPointGeometries(new[] { displayPointArray }).Single());
		}

		public KeyValuePair<string, object> CreateFieldValue()
		{
			var latLngBoundaries = new Dictionary<string, object>();
			// Single throws unless the display geometry has exactly one point.
			latLngBoundaries.Add(Display, FormatPoint(this.DisplayGeometry.Points.Single()));
			var points = this.GetGeometryOfType(LatLngGeometryType.Point);
			if (points.Any())
			{
				latLngBoundaries.Add(LatLngGeometryType.Point.ToKeyName(), ToPointStrings(points.Select(e => e.Points.Single()).ToArray()));
			}
			var rectangles = this.GetGeometryOfType(LatLngGeometryType.Rectangle);
			if (rectangles.Any())
			{
				latLngBoundaries.Add(LatLngGeometryType.Rectangle.ToKeyName(), ToRingStrings(rectangles.Select(e => e.Points).ToArray()));
			}
			return new KeyValuePair<string, object>(Location, latLngBoundaries);
		}

		internal static LatLngPoint[] ToPointArray(double[][] locs) => locs.Select(ToPoint).ToArray();

		internal static LatLngPointGeometry[] ToPointGeometries(double[][] points) => points.Select(e => LatLngPointGeometry.Create(ToPoint(e))).ToArray();

		internal static LatLngRectangleGeometry[] ToRectangleGeometries(double[][][] rectangles) => rectangles.Select(e => LatLngRectangleGeometry.Create(ToPointArray(e))).ToArray();

		internal static string[] ToPointStrings(LatLngPoint[] locs) => locs.Select(FormatPoint).ToArray();

		internal static string[] ToRingStrings(LatLngPoint[][] rings) => rings.Select(FormatPoints).ToArray();

		/// <summary>
		/// Only the first two numbers are used. For example, "51.5,-0.1" gives Lat 51.5 and Lng
		/// -0.1. Fewer than two numbers throws IndexOutOfRangeException.
		/// </summary>
		private static LatLngPoint ToPoint(double[] coordinates) => new LatLngPoint(coordinates[0], coordinates[1]);

		/// <summary>
		/// Invariant culture keeps '.' as the decimal mark, so parsing does not depend on the
		/// machine's locale.
		/// </summary>
		private static double[] ParseCoordinates(string value) => value.Split(',').Select(e => double.Parse(e, CultureInfo.InvariantCulture)).ToArray();

		private static double[][] ParseRing(string value) => value.Split(';').Select(ParseCoordinates).ToArray();

		/// <summary>
		/// Formats the latitude and longitude with invariant culture, joined by the shared
		/// InnerSeparator.
		/// </summary>
		private static string FormatPoint(LatLngPoint point) => $"{point.Lat.ToString(CultureInfo.InvariantCulture)}{(global::Shared.Storage.Timelines.ChangeLogs.Fields.InnerSeparator)}{point.Lng.ToString(CultureInfo.InvariantCulture)}";

		/// <summary>
		/// Joins a ring's formatted points with InnerSeparator into one string.
		/// </summary>
		private static string FormatPoints(LatLngPoint[] points) => string.Join(InnerSeparator, points.Select(FormatPoint));
	}
}
