/*
 * Holds one entry of a location-history timeline: either a stay, built with LatLngBoundaries, or a
 * movement, built with LatLngMovement, with its ids, group, actual and display time ranges and
 * display text. Most setters are private, so changes go through Clone and the With methods, which
 * copy every property into a new instance via CopyValuesFrom and then alter only the copy.
 * ActualStartTime, ActualEndTime and LocationSuggestion remain publicly settable.
 */
using System;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations
{
	public class LocationHistoryActivity : IActivityEntity
	{
		public int ActivityId { get; private set; }
		public int GroupId { get; private set; }
		public string GroupKey { get; private set; }
		public DateTimeOffset ActualStartTime { get; set; }
		public DateTimeOffset ActualEndTime { get; set; }
		public DateTimeOffset DisplayStartTime { get; private set; }
		public DateTimeOffset DisplayEndTime { get; private set; }
		public string DisplayName { get; private set; }
		public string Notes { get; private set; }
		public string Color { get; private set; }
		public string ActivityType { get; private set; }
		public LatLngBoundaries Location { get; private set; }
		public LocationSuggestion LocationSuggestion { get; set; }
		public LatLngMovement Movement { get; private set; }

		/// <summary>
		/// Leaves every property at its default; Clone then fills the instance through
		/// CopyValuesFrom.
		/// </summary>
		public LocationHistoryActivity() { }

		/// <summary>
		/// Builds a stay: Movement stays null, and neither constructor sets LocationSuggestion.
		/// </summary>
		public LocationHistoryActivity(
			string activityType,
			LatLngBoundaries location,
			int activityId,
			int groupId,
			string groupKey,
			DateTimeOffset actualStartTime,
			DateTimeOffset actualEndTime,
			DateTimeOffset displayStartTime,
			DateTimeOffset displayEndTime,
			string displayName,
			string notes,
			string color)
		{
			ActivityType = activityType;
			Location = location;
			ActivityId = activityId;
			GroupId = groupId;
			GroupKey = groupKey;
			ActualStartTime = actualStartTime;
			ActualEndTime = actualEndTime;
			DisplayStartTime = displayStartTime;
			DisplayEndTime = displayEndTime;
			DisplayName = displayName;
			Notes = notes;
			Color = color;
		}

		/// <summary>
		/// Builds a movement: Location stays null here while Movement takes the given value.
		/// </summary>
		public LocationHistoryActivity(
			string activityType,
			LatLngMovement movement,
			int activityId,
			int groupId,
			string groupKey,
			DateTimeOffset actualStartTime,
			DateTimeOffset actualEndTime,
			DateTimeOffset displayStartTime,
			DateTimeOffset displayEndTime,
			string displayName,
			string notes,
			string color)
		{
			ActivityType = activityType;
			Movement = movement;
			ActivityId = activityId;
			GroupId = groupId;
			GroupKey = groupKey;
			ActualStartTime = actualStartTime;
			ActualEndTime = actualEndTime;
			DisplayStartTime = displayStartTime;
			DisplayEndTime = displayEndTime;
			DisplayName = displayName;
			Notes = notes;
			Color = color;
		}

		public LocationHistoryActivity Clone()
		{
			var clone = new LocationHistoryActivity();
			clone.CopyValuesFrom(this);

			return clone;
		}

		/// <summary>
		/// For example, an entry displayed 09:00–10:00 passed 09:30 and 10:00 yields a copy with
		/// that range, while the original keeps 09:00–10:00.
		/// </summary>
		public LocationHistoryActivity WithUpdatedDisplayTimes(DateTimeOffset displayStartTime, DateTimeOffset displayEndTime)
		{
			var activity = Clone();
			activity.DisplayStartTime = displayStartTime;
			activity.DisplayEndTime = displayEndTime;

			return activity;
		}

		/// <summary>
		/// The returned copy differs only in ActivityId, and the source keeps its id.
		/// </summary>
		public LocationHistoryActivity WithActivityId(int activityId)
		{
			var activity = Clone();
			activity.ActivityId = activityId;

			return activity;
		}

		/// <summary>
		/// Copies all fourteen properties, including LocationSuggestion; a property left out here
		/// would be lost by Clone and both With methods.
		/// </summary>
		protected void CopyValuesFrom(LocationHistoryActivity activity)
		{
			ActivityId = activity.ActivityId;
			ActualStartTime = activity.ActualStartTime;
			ActualEndTime = activity.ActualEndTime;
			DisplayStartTime = activity.DisplayStartTime;
			DisplayEndTime = activity.DisplayEndTime;
			DisplayName = activity.DisplayName;
			Notes = activity.Notes;
			Color = activity.Color;
			ActivityType = activity.ActivityType;
			GroupKey = activity.GroupKey;
			GroupId = activity.GroupId;
			Location = activity.Location;
			LocationSuggestion = activity.LocationSuggestion;
			Movement = activity.Movement;
		}
	}
}
