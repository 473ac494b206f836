using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places
{
    public class FixTimelineDataService
    {
        static int maxDistanceBetweenPlacesInMeters = ConstantPool.GetInt32(12);

        public static ITimelinePart[] MergeWalkingPathsInSamePlace(ITimelinePart[] timelineParts)
        {
            var mergedParts = timelineParts
                .Select(o => new ObjectWithDeleteStatus<ITimelinePart>(){Object = o, Delete = false})
                .ToArray();

            for (int i = 0; i < mergedParts.Length; i++)
            {
                var currentPath = mergedParts[i].Object as TimelinePath;
                if (currentPath != null)
                {
                    if (currentPath.GetActivityType() == ActivityType.Unknown)
                    {
                        var previousPlacePart = mergedParts.Take(i).LastOrDefault(o => !o.Delete);
                        TimelinePlace previousPlace = previousPlacePart?.Object is TimelinePlace ? (TimelinePlace)previousPlacePart.Object : null;

                        TimelinePlace nextPlace =
                            (i < mergedParts.Length - 1) && (mergedParts[i + 1].Object is TimelinePlace) ? (TimelinePlace)mergedParts[i + 1].Object : null;
                        if (previousPlace == null && nextPlace == null)
                        {
                            continue;
                        }
                        bool arePlacesTheSame = AreTimelinePlacesTheSame(previousPlace, nextPlace, currentPath);
                        if (!arePlacesTheSame)
                        {
                            continue;
                        }

                        mergedParts[i].Delete = true;
                        if (previousPlace != null)
                        {
                            previousPlace.End = nextPlace != null ? nextPlace.GetEnd() : currentPath.GetEnd();

                            if (nextPlace != null)
                            {
                                mergedParts[i + 1].Delete = true;
                            }
                        }
                        else
                        {
                            nextPlace.Start = currentPath.GetStart();
                        }
                    }
                }
            }

            ITimelinePart[] unmergedParts = mergedParts
                .Where(o => !o.Delete).Select(o => o.Object)
                .ToArray();
            return unmergedParts;
        }

        public static ITimelinePart[] ModifyPathsToIncludePlaceNeighbouringLocations(ITimelinePart[] timelineParts)
        {
            for (int i = 0; i < timelineParts.Length; i++)
            {
                var currentPath = timelineParts[i] as TimelinePath;
                if (currentPath != null)
                {
                    if (i > 0)
                    {
                        if (timelineParts[i - 1] is TimelinePath)
                        {
                            if (currentPath.GetActivityType() == ActivityType.Walking ||
                                currentPath.GetActivityType() == ActivityType.Cycling)
                            {
                                var previousDetections = ((TimelinePath) timelineParts[i - 1]).GetPositionDetectionEvents();
                                var previousDetection = previousDetections.OrderByDescending(o => o.GetTime()).FirstOrDefault();
                                if (previousDetection != null)
                                {
                                    currentPath.InsertPoint(previousDetection);
                                }
                            }
                        }
                        else
                        {
                            currentPath.InsertPoint(((TimelinePlace) timelineParts[i - 1]).ToPositionDetectionEvent());
                        }
                    }

                    if (i < timelineParts.Length - 1)
                    {
                        if (timelineParts[i + 1] is TimelinePath)
                        {
                            if (currentPath.GetActivityType() == ActivityType.Walking ||
                                currentPath.GetActivityType() == ActivityType.Cycling)
                            {
                                var nextDetections = ((TimelinePath) timelineParts[i + 1]).GetPositionDetectionEvents();
                                var nextDetection = nextDetections.OrderBy(o => o.GetTime())
                                    .FirstOrDefault();
                                if (nextDetection != null)
                                {
                                    currentPath.AddPoint(nextDetection);
                                }
                            }
                        }
                        else
                        {
                            currentPath.AddPoint(((TimelinePlace)timelineParts[i + 1]).ToPositionDetectionEvent());
                        } 
                    }
                }
            }

            return timelineParts;

        }

        internal static ITimelinePart[] NormalizeParts(ITimelinePart[] timelineParts)
        {
            return timelineParts.Select(NormalizePart).ToArray();
        }

        static ITimelinePart NormalizePart(ITimelinePart timelinePart)
        {
            var path = timelinePart as TimelinePath;
            if (path != null &&
                path.GetPositionDetectionEvents().Length == 1 &&
                path.GetActivityType() == ActivityType.Unknown)
            {
                return new TimelinePlace(path.GetPositionDetectionEvents()[0], path.GetPositionDetectionEvents(), path.GetStart(), path.GetEnd());
            }
            return timelinePart;
        }

        /// <summary>
        /// Merges places that follow each other, where the first one ends when the second one starts and
        /// both lie within the maximum distance of each other. The first place is extended to the end of
        /// the second one and the second one is removed.
        /// </summary>
        public static ITimelinePart[] MergeSameNeighbouringPlaces(ITimelinePart[] timelineParts)
        {
            var mergedParts = timelineParts
                .Select(o => new ObjectWithDeleteStatus<ITimelinePart>(){Object = o, Delete = false})
                .ToArray();

            for (int i = 1; i < mergedParts.Length; i += 1)
            {
                var previousPlacePart = mergedParts.Take(i).Reverse().FirstOrDefault(o => !o.Delete);
                var placePart = previousPlacePart?.Object;
                if (placePart != null)
                {
                    var firstPlace = previousPlacePart.Object as TimelinePlace;
                    var secondPlace = mergedParts[i].Object as TimelinePlace;

                    if (firstPlace != null && secondPlace != null)
                    {
                        if (firstPlace.GetEnd() == secondPlace.GetStart() &&
                            firstPlace.ToPositionDetectionEvent().GetGeoPoint().DistanceInMeters(secondPlace.ToPositionDetectionEvent().GetGeoPoint()) <= maxDistanceBetweenPlacesInMeters)
                        {
                            // Update the endpoint of the first found eligible place with the endpoint of the second place
                            previousPlacePart.Object = firstPlace.WithEndTime(secondPlace.GetEnd());

                            mergedParts[i].Delete = true;
                        }
                    }
                }
            }

            var unmergedParts = mergedParts
                .Where(o => !o.Delete).Select(o => o.Object)
                .ToArray();
            return unmergedParts;
        }

        static bool AreTimelinePlacesTheSame(TimelinePlace place1, TimelinePlace place2, TimelinePath pathBetweenPlaces)
        {
            if (place1 != null && place2 != null)
            {
                bool twoPlacesAreCloseEnough = place1.ToPositionDetectionEvent().GetGeoPoint().DistanceInMeters(place2.ToPositionDetectionEvent().GetGeoPoint()) <= maxDistanceBetweenPlacesInMeters;
                if (!twoPlacesAreCloseEnough)
                {
                    return false;
                }
            }
            bool pathHasInaccurateDetections = pathBetweenPlaces.GetPositionDetectionEvents().Any(o => o.GetAccuracy() > ConstantPool.GetDouble(3));
            if (pathHasInaccurateDetections)
            {
                return false;
            }
            GeoPoint firstLocationOfPath = place1 != null ? place1.GetFirstLocation()?.GetGeoPoint() : null;
            if (firstLocationOfPath != null && PlacesAreCloseEnough(firstLocationOfPath, pathBetweenPlaces.GetPositionDetectionEvents().Select(o => o.GetGeoPoint()), maxDistanceBetweenPlacesInMeters))
            {
                return true;
            }
            GeoPoint lastLocationOfPath = place2 != null ? place2.GetFirstLocation()?.GetGeoPoint() : null;
            if (lastLocationOfPath != null && PlacesAreCloseEnough(lastLocationOfPath, pathBetweenPlaces.GetPositionDetectionEvents().Select(o => o.GetGeoPoint()), maxDistanceBetweenPlacesInMeters))
            {
                return true;
            }
            return false;
        }

        static bool PlacesAreCloseEnough(GeoPoint location, IEnumerable<GeoPoint> points, int maxDistance)
        {
            if (location == null)
            {
                return false;
            }
            return !points.Any(point => location.DistanceInMeters(point) > maxDistance);
        }
    }
}
