/*
 * Collapses neighbouring timeline parts in one pass, comparing each part with the last part
 * already emitted, which may itself be a merge, so runs of similar parts fold into one. Two places
 * merge when the second starts at most four hours after the first ends and their center points are
 * at most 18 apart by PositionInterval.DistanceStartToEnd. Two paths merge when the gap is at most
 * five hours and their activity types match. A place and a path never merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places.Activity
{
    public static partial class TimelinePartsExtensions
    {
        /// <summary>
        /// From received parts creates a new list of parts in which place segments near ech other are also connected into one.
        /// Path parts close in time are connected only if they are of the same activity type.
        /// </summary>
        public static ITimelinePart[] MergeSameNearParts(
            this ITimelinePart[] timelineParts)
        {
            var finalParts = new List<ITimelinePart>();
            ITimelinePart lastPart = null;

            foreach (var part in timelineParts)
            {
                lastPart = finalParts.LastOrDefault();
                bool merge = false;

                // A negative gap, where the next part starts before the previous one ends, also
                // passes this time check.
                if (lastPart is TimelinePlace thisPlace &&
                    part is TimelinePlace nextPlace &&
                    (nextPlace.Start - thisPlace.End) <= TimeSpan.FromHours(4))
                {
                    // The interval is built from the two center points, stamped with the first
                    // place's end and the second place's start.
                    var distance = new PositionInterval(new[]
                    {
                        new PositionPoint(thisPlace.End, thisPlace.CenterPoint.Location, thisPlace.CenterPoint.Accuracy),
                        new PositionPoint(nextPlace.Start, nextPlace.CenterPoint.Location, nextPlace.CenterPoint.Accuracy)
                    }).
                        DistanceStartToEnd;
                    if (distance <= 18)
                    {
                        merge = true;
                    }
                }

                if (lastPart != null)
                {
                    if (lastPart is TimelinePath thisPath && part is TimelinePath nextPath &&
                        (nextPath.Start - thisPath.End) <= TimeSpan.FromHours(5))
                    {
                        if (thisPath.ActivityType == nextPath.ActivityType)
                        {
                            merge = true;
                        }
                    }
                }

                if (merge)
                {
                    finalParts.Remove(lastPart);
                    finalParts.Add(MergeTimelineParts(lastPart, part));
                }
                else
                {
                    finalParts.Add(part);
                }
            }

            return finalParts.ToArray();
        }
    }
}
