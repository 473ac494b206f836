/*
 * Builds single-entry location timeline activities, one kind for a stay at a place and one for a
 * movement. Each wraps a LocationActivityTimelineDetails with an empty name and a newly
 * constructed LocationTimelineGroup.
 */
using System;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation
{
    public class LocationTimelineActivityFactory
    {
        public const string UnknownPlace = "Unknown place";

        public LocationTimelineActivity CreatePlaceActivity(DateTimeOffset startTime,
            DateTimeOffset endTime,
            string existingGroupKey,
            LatLngBoundaries location)
        {
            // The place entry has no movement points, and its group gets the caller's key, the
            // Place type and the given boundaries. The colour from RandomColorGenerator is outside
            // what IsSameAs compares, so a rebuilt place still matches on key and type.
            return LocationTimelineActivity.CreateNew(startTime,
                endTime,
                new[]
                {
                    new LocationActivityTimelineDetails(
                        string.Empty,
                        null,
                        new LocationTimelineGroup(
                            existingGroupKey,
                            UnknownPlace,
                            RandomColorGenerator.GetRandomColor(),
                            null,
                            null,
                            LocationDocumentTypes.Place,
                            string.Empty,
                            location
                            ))
                });
        }

        public LocationTimelineActivity CreateMovementActivity(DateTimeOffset startTime,
            DateTimeOffset endTime,
            string groupKey,
            LatLngMovement movement)
        {
            // This runs before anything is built, so a groupKey that is not one of the
            // LocationMovementKeys constants throws here. The resulting display name goes into the
            // group where a place passes an empty string.
            var name = LocationMovementKeys.GetDisplayName(groupKey);

            return LocationTimelineActivity.CreateNew(startTime,
                endTime,
                new[]
                {
                    new LocationActivityTimelineDetails(
                        string.Empty,
                        movement,
                        new LocationTimelineGroup(
                            groupKey,
                            UnknownPlace,
                            RandomColorGenerator.GetRandomColor(),
                            null,
                            null,
                            LocationDocumentTypes.Movement,
                            name,
                            null
                            ))
                });
        }
    }
}
