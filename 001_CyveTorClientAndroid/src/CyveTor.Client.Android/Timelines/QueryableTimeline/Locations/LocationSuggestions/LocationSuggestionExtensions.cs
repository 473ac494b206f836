/*
 * Adds a location suggestion to each activity whose display name is empty, using a lookup supplied
 * by the caller, and returns the same array changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Shared.Helpers;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
	public static class LocationSuggestionExtensions
	{
		public static LocationHistoryActivity[] AppendLocationSuggestion(this LocationHistoryActivity[] activities,
			Func<LocationHistoryActivity, LocationSuggestion> getSuggestionFunc)
		{
			// Holds the activity ids that got a non-null lookup result, so later activities with
			// the same id are skipped.
			var idList = new List<int>();
			for (var i = 0; i < activities.Length; i++)
			{
				var activity = activities[i];
				if (activity.DisplayName != "" || idList.Contains(activity.ActivityId))
				{
					continue;
				}

				LocationSuggestion suggestion = getSuggestionFunc(activity);
				if (suggestion == null)
				{
					continue;
				}

				// The id is recorded even when Name is null, so a later activity with that id gets
				// nothing; a null result is not recorded, so the lookup runs again.
				idList.Add(activity.ActivityId);

				if (suggestion.Name != null)
				{
					activity.LocationSuggestion = suggestion;
				}
			}
			return activities;
		}
	}
}
