/*
 * Builds change-log Change records for location-based timeline entities: place groups, movement
 * groups, and the activities that belong to them. Each method packs its arguments into named field
 * values and passes them to Change.CreateNew, or to CreateUpdate on an existing change, tagged
 * with an entity type and id. The group methods take ready-made ids from the caller. The activity
 * methods take id factories and call them only after the start and end times form a valid
 * ActivityTimeInterval; otherwise they throw InvalidOperationException. The class holds no state,
 * so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting
{
	public class LocationChangeFactory
	{
		/// <summary>
		/// Place groups are written with GroupTypeId "1", ActivityReportGroupType "g:lat-lng" and
		/// the bounds field from location.
		/// </summary>
		public Change CreatePlaceGroupChange(
			RandomSequence changeId,
			int groupId,
			string name,
			string color,
			bool? skipColor,
			byte[] icon16,
			byte[] icon32,
			int? folderId,
			string key,
			LatLngBoundaries location)
		{
			return Change.CreateNew(
				changeId,
				EntityTypes.Group,
				groupId,
				EntityValues.CreateNonNullValues(
					new KeyValuePair<string, object>("GroupColor", color),
					new KeyValuePair<string, object>("SkipGroupColor", skipColor),
					new KeyValuePair<string, object>("Icon16", icon16),
					new KeyValuePair<string, object>("Icon32", icon32),
					new KeyValuePair<string, object>("GroupFolderId", folderId),
					new KeyValuePair<string, object>("GroupTypeId", "1"),
					new KeyValuePair<string, object>("ActivityReportGroupType", "g:lat-lng"),
					new KeyValuePair<string, object>("Name", name),
					new KeyValuePair<string, object>("GroupKey", key),
					location.CreateFieldValue()));
		}

		/// <summary>
		/// Differs from the place group only in GroupTypeId "2", ActivityReportGroupType "g:speed"
		/// and the lack of a bounds field.
		/// </summary>
		public Change CreateMovementGroupChange(
			RandomSequence changeId,
			int groupId,
			string name,
			string color,
			bool? skipColor,
			byte[] icon16,
			byte[] icon32,
			int? folderId,
			string key)
		{
			return Change.CreateNew(
				changeId,
				EntityTypes.Group,
				groupId,
				EntityValues.CreateNonNullValues(
					new KeyValuePair<string, object>("GroupColor", color),
					new KeyValuePair<string, object>("SkipGroupColor", skipColor),
					new KeyValuePair<string, object>("Icon16", icon16),
					new KeyValuePair<string, object>("Icon32", icon32),
					new KeyValuePair<string, object>("GroupFolderId", folderId),
					new KeyValuePair<string, object>("GroupTypeId", "2"),
					new KeyValuePair<string, object>("ActivityReportGroupType", "g:speed"),
					new KeyValuePair<string, object>("Name", name),
					new KeyValuePair<string, object>("GroupKey", key)));
		}

		public Change CreatePlaceActivityChange(
			ChangeLogSchema schema,
			Func<RandomSequence> createChangeId,
			Func<int> createActivityId,
			string name,
			int groupId,
			DateTimeOffset startTime,
			DateTimeOffset endTime)
		{
			// Validation runs before either factory is invoked, so a rejected interval consumes no
			// change id or activity id.
			var interval = ActivityTimeInterval.CreateValidOrNull(startTime, endTime);
			if (interval == null)
				throw new InvalidOperationException($"Invalid activity interval from '{startTime}' to '{endTime}'.");

			// C# evaluates arguments left to right, so the change id is drawn before the activity
			// id.
			return Change.CreateNew(
				createChangeId.Invoke(),
				EntityTypes.Activity,
				createActivityId.Invoke(),
				EntityValues.CreateNonNullValues(
					new KeyValuePair<string, object>("Name", name),
					new KeyValuePair<string, object>("GroupId", groupId),
					interval.CreateFieldValue()));
		}

		public Change CreateMovementActivityChange(
			ChangeLogSchema schema,
			Func<RandomSequence> createChangeId,
			Func<int> createActivityId,
			string name,
			int groupId,
			DateTimeOffset startTime,
			DateTimeOffset endTime,
			LatLngMovement movement)
		{
			var interval = ActivityTimeInterval.CreateValidOrNull(startTime, endTime);
			if (interval == null)
				throw new InvalidOperationException($"Invalid activity interval from '{startTime}' to '{endTime}'.");

			// The same as a place activity, with the movement stored as one more field value.
			return Change.CreateNew(
				createChangeId.Invoke(),
				EntityTypes.Activity,
				createActivityId.Invoke(),
				EntityValues.CreateNonNullValues(
					new KeyValuePair<string, object>("Name", name),
					new KeyValuePair<string, object>("GroupId", groupId),
					interval.CreateFieldValue(),
					movement.CreateFieldValue()));
		}

		public Change UpdatePlaceActivityChange(
			Change existingChange,
			Func<RandomSequence> createChangeId,
			DateTimeOffset startTime,
			DateTimeOffset updatedEndTime)
		{
			var interval = ActivityTimeInterval.CreateValidOrNull(startTime, updatedEndTime);
			if (interval == null)
				throw new InvalidOperationException($"Invalid activity interval from '{startTime}' to '{updatedEndTime}'.");

			// Starts from the existing change's NewValues and swaps in only the interval field,
			// keeping name and group. The id factory itself is passed on, and CreateUpdate decides
			// when to call it.
			return existingChange.CreateUpdate(
				createChangeId,
				existingChange.NewValues.AddOrReplaceWith(
					interval.CreateFieldValue()));
		}
	}
}
