/*
 * Describes one group to be written to a timeline: its key, timeline type, color, two icon sizes,
 * group type, name and boundaries. All fields are fixed at construction except the key.
 */
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting
{
	public class LocationTimelineGroup
	{
		public LocationTimelineGroup(string groupKey, string timelineType, int color, byte[] icon16, byte[] icon32, string groupType, string name, LatLngBoundaries location)
		{
			Key = groupKey;
			TimelineType = timelineType;
			Color = color;
			Icon16 = icon16;
			Icon32 = icon32;
			GroupType = groupType;
			Name = name;
			Location = location;
		}

		public string Key { get; private set; }
		public string TimelineType { get; }
		public int Color { get; }
		public byte[] Icon16 { get; }
		public byte[] Icon32 { get; }
		public string GroupType { get; }
		public string Name { get; }
		public LatLngBoundaries Location { get; }

		/// <summary>
		/// Replaces the key passed to the constructor; Key is the only property that can change
		/// after construction.
		/// </summary>
		public void OverrideDefaultGroupKey(string groupKey)
		{
			Key = groupKey;
		}
	}
}
