/*
 * Cleans up a timeline of places (stays) and paths (movement) that are held as ITimelinePart
 * arrays. NormalizeParts turns single-point paths of unknown activity into places.
 * MergeWalkingPathsInSamePlace removes unknown-activity paths that stay near a neighbouring place
 * and stretches that place over the path's time. MergeSameNeighbouringPlaces joins back-to-back
 * places whose centers are close. ModifyPathsToIncludePlaceNeighbouringLocations adds the
 * bordering place centers, or path points, to each path. The methods share one distance limit and
 * each marks items for removal with a delete flag rather than removing them during the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places
{
    public class FixTimelineDataService
    {
        /// <summary>
        /// Distance limit shared by all the merge checks, read from ConstantPool once when the type
        /// is first used.
        /// </summary>
        static int maxDistanceBetweenPlacesInMeters = ConstantPool.GetInt32(12);

        public static ITimelinePart[] MergeWalkingPathsInSamePlace(ITimelinePart[] timelineParts)
        {
            // Deleted parts stay in the array during the loop so that the indices keep pointing at
            // the same parts; they are filtered out at the end.
            var mergedParts = timelineParts
                .Select(o => new ObjectWithDeleteStatus<ITimelinePart>(){Object = o, Delete = false})
                .ToArray();

            for (int i = 0; i < mergedParts.Length; i++)
            {
                var currentPath = mergedParts[i].Object as TimelinePath;
                if (currentPath != null)
                {
                    if (currentPath.ActivityType == ActivityType.Unknown)
                    {
                        // The previous part must be one not already deleted, so a place that has
                        // just been extended still counts as the previous place. If that part is a
                        // path, previousPlace is null.
                        var previousPlacePart = mergedParts.Take(i).LastOrDefault(o => !o.Delete);
                        TimelinePlace previousPlace = previousPlacePart?.Object as TimelinePlace;

                        // The next part cannot be flagged yet, because flags are only set at the
                        // current index or the one after it.
                        TimelinePlace nextPlace =
                            i < mergedParts.Length - 1 ? mergedParts[i + 1].Object as TimelinePlace : null;
                        if (previousPlace == null && nextPlace == null)
                        {
                            continue;
                        }
                        bool arePlacesTheSame = AreTimelinePlacesTheSame(previousPlace, nextPlace, currentPath);
                        if (!arePlacesTheSame)
                        {
                            continue;
                        }

                        // Example: place A 8:00–9:00, path 9:00–9:10, place B 9:10–10:00. A
                        // becomes 8:00–10:00, and both the path and B are dropped. With no
                        // previous place, B instead starts at 9:00.
                        mergedParts[i].Delete = true;
                        if (previousPlace != null)
                        {
                            previousPlace.End = nextPlace != null ? nextPlace.End : currentPath.End;

                            if (nextPlace != null)
                            {
                                mergedParts[i + 1].Delete = true;
                            }
                        }
                        else
                        {
                            nextPlace.Start = currentPath.Start;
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
            // Works on the given array and the parts in it, and returns that same array.
            for (int i = 0; i < timelineParts.Length; i++)
            {
                var currentPath = timelineParts[i] as TimelinePath;
                if (currentPath != null)
                {
                    if (i > 0)
                    {
                        // Points from a neighbouring path are added only for walking or cycling
                        // paths. Any other neighbour is cast to TimelinePlace and its center is
                        // added whatever the activity.
                        if (timelineParts[i - 1] is TimelinePath)
                        {
                            if (currentPath.ActivityType == ActivityType.Walking ||
                                currentPath.ActivityType == ActivityType.OnBicycle)
                            {
                                var previousDetections = ((TimelinePath) timelineParts[i - 1]).Points;
                                // Takes the latest point of the previous path, by UtcTimestamp.
                                var previousDetection = previousDetections.OrderByDescending(o => o.UtcTimestamp).FirstOrDefault();
                                if (previousDetection != null)
                                {
                                    currentPath.InsertPoint(previousDetection);
                                }
                            }
                        }
                        else
                        {
                            currentPath.InsertPoint(((TimelinePlace) timelineParts[i - 1]).CenterPoint);
                        }
                    }

                    if (i < timelineParts.Length - 1)
                    {
                        if (timelineParts[i + 1] is TimelinePath)
                        {
                            if (currentPath.ActivityType == ActivityType.Walking ||
                                currentPath.ActivityType == ActivityType.OnBicycle)
                            {
                                var nextDetections = ((TimelinePath) timelineParts[i + 1]).Points;
                                // Takes the earliest point of the next path, by UtcTimestamp.
                                var nextDetection = nextDetections.OrderBy(o => o.UtcTimestamp)
                                    .FirstOrDefault();
                                if (nextDetection != null)
                                {
                                    currentPath.AddPoint(nextDetection);
                                }
                            }
                        }
                        else
                        {
                            currentPath.AddPoint(((TimelinePlace)timelineParts[i + 1]).CenterPoint);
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
            // The place keeps the path's single point as its center, and also keeps its point list
            // and its times.
            if (path != null &&
                path.Points.Length == 1 &&
                path.ActivityType == ActivityType.Unknown)
            {
                return new TimelinePlace(path.Points[0], path.Points, path.Start, path.End);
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
                // Compares against the last part still kept. For places A, B and C that follow
                // each other, B is first merged into A, and then C is compared with the extended A
                // and merged too.
                var previousPlacePart = mergedParts.Take(i).Reverse().FirstOrDefault(o => !o.Delete);
                var placePart = previousPlacePart?.Object;
                // A null part in the input is skipped as the previous item.
                if (placePart != null)
                {
                    var firstPlace = previousPlacePart.Object as TimelinePlace;
                    var secondPlace = mergedParts[i].Object as TimelinePlace;

                    if (firstPlace != null && secondPlace != null)
                    {
                        if (firstPlace.End == secondPlace.Start &&
                            firstPlace.CenterPoint.Location.DistanceTo(secondPlace.CenterPoint.Location) <= maxDistanceBetweenPlacesInMeters)
                        {
                            // Update the endpoint of the first found eligible place with the endpoint of the second place
                            previousPlacePart.Object = firstPlace.WithEndTime(secondPlace.End);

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

        /// <summary>
        /// Returns true only if the path's points are accurate enough and all lie within the limit
        /// of the first point of one of the two places. Either place may be null, but not both.
        /// </summary>
        static bool AreTimelinePlacesTheSame(TimelinePlace place1, TimelinePlace place2, TimelinePath pathBetweenPlaces)
        {
            // The check that the two centers are close applies only when both places exist.
            if (place1 != null && place2 != null)
            {
                bool twoPlacesAreCloseEnough = place1.CenterPoint.Location.DistanceTo(place2.CenterPoint.Location) <= maxDistanceBetweenPlacesInMeters;
                if (!twoPlacesAreCloseEnough)
                {
                    return false;
                }
            }
            // A single point whose Accuracy is above the ConstantPool threshold rules out the
            // merge.
            bool pathHasInaccurateDetections = pathBetweenPlaces.Points.Any(o => o.Accuracy > ConstantPool.GetDouble(3));
            if (pathHasInaccurateDetections)
            {
                return false;
            }
            // Measures from the first point in the place's point list, not from its CenterPoint.
            GeoPoint firstLocationOfPath = place1 != null ? place1.Points.FirstOrDefault()?.Location : null;
            if (firstLocationOfPath != null && PlacesAreCloseEnough(firstLocationOfPath, pathBetweenPlaces.Points.Select(o => o.Location), maxDistanceBetweenPlacesInMeters))
            {
                return true;
            }
            GeoPoint lastLocationOfPath = place2 != null ? place2.Points.FirstOrDefault()?.Location : null;
            if (lastLocationOfPath != null && PlacesAreCloseEnough(lastLocationOfPath, pathBetweenPlaces.Points.Select(o => o.Location), maxDistanceBetweenPlacesInMeters))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null location gives false. An empty point list gives true, because no point is too far
        /// away.
        /// </summary>
        static bool PlacesAreCloseEnough(GeoPoint location, IEnumerable<GeoPoint> points, int maxDistance)
        {
            if (location == null)
            {
                return false;
            }
            return !points.Any(point => location.DistanceTo(point) > maxDistance);
        }
    }
}
