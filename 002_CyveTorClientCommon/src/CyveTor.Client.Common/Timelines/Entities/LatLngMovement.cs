/*
 * A movement path stored as an array of "lat,lng" strings under the Movement field. Create parses
 * them into points, and CreateFieldValue formats them back with invariant culture. Equality
 * compares point arrays with IsEquivalentTo, or treats two null arrays as equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Oblatix.CyveTor.Shared;
using Shared.Storage.Timelines.ChangeLogs;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities
{
	public class LatLngMovement
	{
		public LatLngPoint[] Points { get; }

		/// <summary>
		/// Because the parameter is params, calling with no arguments gives an empty array rather
		/// than null.
		/// </summary>
		public LatLngMovement(params LatLngPoint[] points)
		{
			this.Points = points;
		}

		public static LatLngMovement Create(EntityValues entityValues)
		{
			// The default is null rather than an empty array, so a missing Movement field returns
			// null while an empty stored array gives an empty movement.
			var values = entityValues.GetArrayOrDefault<string>(Fields.Movement, null);
			if (values == null)
			{
				return null;
			}
			// Each string is split on ',' and only the first two numbers are used. For example,
			// "10.5,20" becomes Lat 10.5 and Lng 20.
			return new LatLngMovement(values.Select(ParseCoordinates).Select(e => new LatLngPoint(e[0], e[1])).ToArray());
		}

		public KeyValuePair<string, object> CreateFieldValue()
		{
			return new KeyValuePair<string, object>(Fields.Movement, ToStrings(this.Points));
		}

		protected bool Equals(LatLngMovement other)
		{
			return this.Points?.IsEquivalentTo(other.Points) ?? other.Points == null;

		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((LatLngMovement) obj);
		}

		public override int GetHashCode()
		{
			// The hash is the point count only, or 0 for a null array.
			return this.Points == null ? 0 : Points.Length;
		}

		internal static string[] ToStrings(LatLngPoint[] movement)
		{
			// Formatting uses InnerSeparator between the two numbers, while parsing splits on ','.
			return movement.Select(e => $"{e.Lat.ToString(System.Globalization.CultureInfo.InvariantCulture)}{(global::Shared.Storage.Timelines.ChangeLogs.Fields.InnerSeparator)}{e.Lng.ToString(System.Globalization.CultureInfo.InvariantCulture)}").ToArray();
		}

		private static double[] ParseCoordinates(string value)
		{
			return value.Split(',').Select(e => double.Parse(e, CultureInfo.InvariantCulture)).ToArray();
		}
	}
}
