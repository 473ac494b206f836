/*
 * Holds an immutable name and vicinity pair that gets attached to a location history activity.
 */
namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
	public class LocationSuggestion
	{
		private readonly string _name;
		private readonly string _vicinity;

		public string Name => _name;

		public string Vicinity => _vicinity;

		public LocationSuggestion(string name, string vicinity)
		{
			_name = name;
			_vicinity = vicinity;
		}
	}
}
