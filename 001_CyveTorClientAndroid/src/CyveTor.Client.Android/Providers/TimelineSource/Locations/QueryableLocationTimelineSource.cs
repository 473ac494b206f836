/*
 * Builds location activities for the timeline from stored location events. Query moves the end of
 * the window by a configured number of minutes and blocks on QueryAsync. QueryAsync reads the
 * events in the window from the LocationEventDatabase and matches them against places already in
 * the timeline state. TimelineService then builds a timeline of places and paths from them.
 * ToActivity turns each item into a place or movement activity, and the selection helpers order,
 * limit and filter the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Android.Providers.TimelineSource.Locations.Query;
using CyveTor.Client.Common.EventDatabase.Locations;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Common.Providers.TimelineSource.Locations;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Query;
using CyveTor.Places;
using CyveTor.Places.Models;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Android.Providers.TimelineSource.Locations
{
    public class QueryableLocationTimelineSource : IQueryableTimelineSource
    {
        private readonly LocationEventDatabase locationEventDatabase;

        public QueryableLocationTimelineSource(LocationEventDatabase locationEventDatabase)
        {
            this.locationEventDatabase = locationEventDatabase;
        }

        public IEnumerable<object> Query(
            IQueryableTimelineUpdateState updateState,
            DateTime? lastUpdateTime,
            DateTime utcNow,
            CancellationToken cancellationToken)
        {
            // This shifted time, not utcNow itself, becomes the upper bound that QueryAsync
            // receives as its utcNow parameter.
            var endTime = utcNow.AddMinutes(ResourceArrays.GetDouble(7));
            ApplicationLog.WriteDebug($"We have {lastUpdateTime} and we are extending it to {endTime}");
            // Result blocks the calling thread until the query finishes, and any failure surfaces
            // wrapped in an AggregateException.
            return QueryAsync(updateState, lastUpdateTime, endTime, cancellationToken).Result;
        }

        private async Task<ILocationQueriedActivity[]> QueryAsync(
            IQueryableTimelineUpdateState updateState,
            DateTime? lastUpdateTime,
            DateTime utcNow,
            CancellationToken cancellationToken)
        {
            // With no previous update, the window starts at DateTime.MinValue, so every stored
            // event up to the end time is read. Otherwise the start is lastUpdateTime moved by a
            // configured number of hours.
            var dateTime = lastUpdateTime?.AddHours(ResourceArrays.GetDouble(9)) ?? DateTime.MinValue;
            var events = (await locationEventDatabase.GetEventsAsync(dateTime, utcNow, cancellationToken).ConfigureAwait(false))
                .Cast<ILocationEvent>()
                .ToArray();
            // An empty window returns at once, before updateState is cast, so a state of the wrong
            // type only throws when events exist.
            if (!events.Any())
            {
                return new ILocationQueriedActivity[0];
            }

            // updateState must be a QueryableLocationTimelineUpdateState, or the cast throws
            // InvalidCastException. Each known place's boundaries become GeoRects so the timeline
            // service can match visits to it.
            var knownPlaces = ((QueryableLocationTimelineUpdateState)updateState).TimelineState.ExistingPlaces()
                .Select(p => new {Key = p.Key, Value = p.Value})
                .Select(kp => new KnownPlace(kp.Key, kp.Value.Boundaries.Select(l => l.ToGeoRect()).ToArray()))
                .ToArray();

            // Read from the inside out: TimelineService builds the items using two configured
            // numbers, and ToActivity converts each one. The results are then ordered and limited
            // to the span from lastUpdateTime to the extended end time. Last, EnsureEndsWith gets
            // a predicate that holds for places lasting at least a configured number of minutes.
            var serviceTimeline = LocationEventSelectionHelper.EnsureEndsWith<PlaceQueriedActivity>(
                    LocationEventSelectionHelper.EnsureLimit(
                        LocationEventSelectionHelper.EnsureOrdered(
                            LocationEventSelectionHelper.Cast(TimelineService.GetTimeline(events, knownPlaces,
                                    ResourceArrays.GetDouble(6), null,
                                    ResourceArrays.GetDouble(10))
                                .Cast<object>()
                                .ToArray(), ToActivity)),
                        lastUpdateTime,
                        utcNow), 
                p => (p.EndUtcTime - p.StartUtcTime) >= TimeSpan.FromMinutes(ResourceArrays.GetDouble(8)));

            return serviceTimeline.ToArray();
        }

        /// <summary>
        /// Only TimelinePlace and TimelinePath items are handled; any other item throws and aborts
        /// the whole query.
        /// </summary>
        private static ILocationQueriedActivity ToActivity(object timelineItem)
        {
            if(timelineItem is TimelinePlace tPlace)
                return CreatePlaceActivity(tPlace);
            if (timelineItem is TimelinePath tPath)
                return CreatePathActivity(tPath);
            throw new NotImplementedException();
        }

        internal static ILocationQueriedActivity CreatePlaceActivity(TimelinePlace place)
        {
            // The place's center point becomes a point geometry, and its boundary is derived from
            // that same point.
            var point = LatLngPointGeometry.Create(new LatLngPoint(place.CenterPoint.Location.Lat, place.CenterPoint.Location.Lon));

            var bbox = point.CreateBoundaryFromGeometry(point);

            // A visit matched to a known place reuses that place's key, while an unmatched visit
            // gets a new GUID on every query.
            return new PlaceQueriedActivity(place.Start, place.End, place.KnownPlace?.Key ?? Guid.NewGuid().ToString(), bbox);


        }

        internal static ILocationQueriedActivity CreatePathActivity(TimelinePath path)
        {
            var start = path.Start;
            var end = path.End;
            var activityType = GetActivityTypeName(path.ActivityType);
            // The path's points are copied into LatLngPoints in their original order.
            var points = path.Points.Select(p => new LatLngPoint(p.Location.Lat, p.Location.Lon)).ToArray();

            return new MovementQueriedActivity(start, end, activityType, new LatLngMovement(points));
        }

        /// <summary>
        /// Unknown, Tilting and Still all map to the Unknown movement key, and any value not listed
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static string GetActivityTypeName(ActivityType timelineActivityType)
        {
            switch (timelineActivityType)
            {
                case ActivityType.Unknown:
                case ActivityType.Tilting:
                    return LocationMovementKeys.Unknown;
                case ActivityType.Still:
                    return LocationMovementKeys.Unknown;
                case ActivityType.Walking:
                    return LocationMovementKeys.Walking;
                case ActivityType.Running:
                    return LocationMovementKeys.Running;
                case ActivityType.InVehicle:
                    return LocationMovementKeys.InVehicle;
                case ActivityType.OnBicycle:
                    return LocationMovementKeys.OnBicycle;
                default:
                    throw new ArgumentOutOfRangeException(nameof(timelineActivityType), timelineActivityType, null);
            }
        }
    }
}
