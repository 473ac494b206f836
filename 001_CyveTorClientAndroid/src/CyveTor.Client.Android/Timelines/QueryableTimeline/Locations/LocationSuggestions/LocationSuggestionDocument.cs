/*
 * Groups resolved and unresolved suggestion records into the single document that
 * LocationSuggestionsDatabase reads and saves.
 */
namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
	public class LocationSuggestionDocument
	{
		public LocationSuggestionDto[] ResolvedSuggestions { get; set; }

		public LocationSuggestionDto[] UnresolvedSuggestions { get; set; }

		public LocationSuggestionDocument()
		{
		}

		/// <summary>
		/// Keeps the given arrays without copying them, and either one may be null.
		/// </summary>
		public LocationSuggestionDocument(LocationSuggestionDto[] resolvedSuggestions, LocationSuggestionDto[] unresolvedSuggestions)
		{
			ResolvedSuggestions = resolvedSuggestions;
			UnresolvedSuggestions = unresolvedSuggestions;
		}
	}
}
