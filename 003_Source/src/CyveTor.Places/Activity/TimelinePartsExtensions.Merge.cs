using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places.Activity
{
    public static partial class TimelinePartsExtensions
    {
        /// <summary>
        /// Joins two parts into one of the kind of the first, from the earlier start to the later end, with the points of both.
        /// A place is centred on the best of the joined points; a path keeps the activity of the longer of the two.
        /// </summary>
        public static ITimelinePart MergeTimelineParts(ITimelinePart first, ITimelinePart second)
        {
            var start = first.Start <= second.Start ? first.Start : second.Start;
            var end = first.End >= second.End ? first.End : second.End;
            var points = first.Points.Concat(second.Points).OrderBy(p => p.UtcTimestamp).ToArray();

            if (first is TimelinePlace place)
            {
                return new TimelinePlace(PlacesFromActivitiesService.GetBestPosition(points) ?? place.CenterPoint, points, start, end)
                {
                    KnownPlace = place.KnownPlace ?? (second as TimelinePlace)?.KnownPlace
                };
            }

            var path = (TimelinePath)first;
            var activityType = second is TimelinePath other && other.Duration > path.Duration ? other.ActivityType : path.ActivityType;
            return new TimelinePath(activityType, start, end, points);
        }
    }
}
