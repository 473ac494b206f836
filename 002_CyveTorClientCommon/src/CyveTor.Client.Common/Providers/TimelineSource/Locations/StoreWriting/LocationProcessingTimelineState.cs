/*
 * Accumulates changes made to one timeline during location processing, together with the lookups
 * those changes imply. These lookups map group keys to entity ids and expiry flags, and place keys
 * to boundaries. New change ids and entity ids continue from the timeline's stored values.
 * AddChange records a change and updates the lookups. UpdateDataFromChange updates the lookups
 * without recording anything, so it can replay changes that already exist.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting
{
	public class LocationProcessingTimelineState
	{
		private readonly Timeline timeline;
		private readonly List<Change> changes = new List<Change>();
		/// <summary>
		/// UpdateGroup writes this map and expiredGroupKeys together, so both hold the same keys.
		/// </summary>
		private readonly Dictionary<string, int> groupsEntityIdsByGroupKeys = new Dictionary<string, int>();
		private readonly Dictionary<string, bool> expiredGroupKeys = new Dictionary<string, bool>();
		/// <summary>
		/// Holds only groups whose type is Place, because UpdatePlaceLocation filters out other
		/// types.
		/// </summary>
		private readonly Dictionary<string, LatLngBoundaries> placesPointsByKeys = new Dictionary<string, LatLngBoundaries>();

		private RandomSequence lastChangeId;
		private int lastEntityId;

		/// <summary>
		/// Both counters start from the timeline's stored values, and the original values stay
		/// readable through the BeforeUpdate properties.
		/// </summary>
		public LocationProcessingTimelineState(Timeline timeline)
		{
			this.timeline = timeline;
			LastChangeIdBeforeUpdate = timeline.GetLastChangeId();
			lastChangeId = LastChangeIdBeforeUpdate;
			LastEntityIdBeforeUpdate = timeline.EntityId;
			lastEntityId = LastEntityIdBeforeUpdate;
		}

		public RandomSequence LastChangeIdBeforeUpdate { get; }
		public int LastEntityIdBeforeUpdate { get; }
		public Timeline Timeline => timeline;
		public string TimelineKey => timeline.TimelineKey;
		public ChangeLogSchema TimelineSchema => timeline.Schema;
		public bool HasNewChanges => changes.Any();
		public Change LastPlaceActivityChange { get; private set; }
		public bool SkipActivityJoin { get; set; }

		/// <summary>
		/// Copies the group lookups, place boundaries and last place activity into a state for
		/// another timeline. It copies no pending changes, and the id counters restart from the new
		/// timeline's own values. Places are re-added with the Place type so that
		/// UpdatePlaceLocation accepts them.
		/// </summary>
		internal LocationProcessingTimelineState CloneForTimeline(Timeline timeline)
		{
			var newState = new LocationProcessingTimelineState(timeline);

			foreach (var pair in groupsEntityIdsByGroupKeys)
			{
				newState.UpdateGroup(pair.Key, pair.Value, expiredGroupKeys.GetValueOrDefault(pair.Key));
			}

			foreach (var pair in placesPointsByKeys)
			{
				newState.UpdatePlaceLocation(LocationDocumentTypes.Place, pair.Key, pair.Value);	
			}

			newState.SetLastPlaceActivityChange(LastPlaceActivityChange);

			return newState;
		}

		public Change[] GetNewChanges()
		{
			return changes.ToArray();
		}

		public bool TryGetGroupEntityIdByGroupKey(string groupKey, out int entityId)
		{
			return groupsEntityIdsByGroupKeys.TryGetValue(groupKey, out entityId);
		}

		public void UpdateGroup(string groupKey, int entityId, bool isExpired)
		{
			groupsEntityIdsByGroupKeys[groupKey] = entityId;
			expiredGroupKeys[groupKey] = isExpired;
		}

		public void UpdatePlaceLocation(string groupType, string groupKey, LatLngBoundaries points)
		{
			if (groupType == LocationDocumentTypes.Place)
			{
				placesPointsByKeys[groupKey] = points;
			}
		}

		/// <summary>
		/// Returns places whose group is not flagged expired. A place with no expiry entry counts
		/// as not expired.
		/// </summary>
		public Dictionary<string, LatLngBoundaries> ExistingPlaces()
		{
			return placesPointsByKeys
				.Where(p => expiredGroupKeys.GetValueOrDefault(p.Key) == false)
				.ToDictionary();
		}

		/// <summary>
		/// If the timeline had no changes, a new sequence starts here; otherwise the id advances
		/// once. Each call consumes an id, so call it once per change.
		/// </summary>
		public RandomSequence UpdateLastChangeId()
		{
			lastChangeId = lastChangeId == null
				? RandomSequence.CreateNew()
				: lastChangeId.Next();
			return lastChangeId;
		}

		/// <summary>
		/// Continues from the timeline's EntityId: if that is 41, the first call returns 42 and the
		/// next returns 43.
		/// </summary>
		public int UpdateLastEntityId()
		{
			lastEntityId += 1;
			return lastEntityId;
		}

		public void AddChange(Change change, string groupType, string entityKey)
		{
			changes.Add(change);
			UpdateDataFromChange(change, groupType, entityKey);
		}

		/// <summary>
		/// A null change leaves the state untouched. Group changes refresh the group's id, its
		/// expiry flag and, for places, its boundaries. An activity change is remembered only when
		/// it belongs to a place.
		/// </summary>
		public void UpdateDataFromChange(Change change, string groupType, string entityKey)
		{
			if (change == null)
				return;

			if (change.EntityType == EntityTypes.Group)
			{
				var isExpired = change.IsExpired();

				UpdateGroup(entityKey, change.EntityId, isExpired);
				UpdatePlaceLocation(groupType, entityKey, change.ExtractLocations());
			}
			else if (change.EntityType == EntityTypes.Activity && groupType == LocationDocumentTypes.Place)
			{
				LastPlaceActivityChange = change;
			}
		}

		public void SetLastPlaceActivityChange(Change recentPlaceActivityChange)
		{
			LastPlaceActivityChange = recentPlaceActivityChange;
		}
	}
}
