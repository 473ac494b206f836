/*
 * Names a place by a key and an area made of rectangles. A point belongs to the place when any
 * rectangle contains it, so an empty array never matches.
 */
using System.Linq;

namespace CyveTor.Places.Models
{
	public class KnownPlace : IKnownPlace
	{
		readonly string key;
		GeoRect[] rectangles;

		public string Key { get { return key; } }
		public GeoRect[] Rectangles
		{
			get { return this.rectangles; }
			set { this.rectangles = value; }
		}

		public KnownPlace(string key, GeoRect[] rectangles)
		{
			this.key = key;
			this.Rectangles = rectangles;
		}

		public bool Contains(GeoPoint centerPoint)
		{
			return this.Rectangles.Any(rect => rect.Contains(centerPoint));
		}
	}
}
