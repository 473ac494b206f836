/*
 * Holds one immutable entry of a location timeline activity: a name, the group it belongs to and
 * optional movement points. IsSameAs decides whether two entries match.
 */
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation
{
    public class LocationActivityTimelineDetails
    {
        private readonly string name;
        private readonly LocationTimelineGroup group;
        private readonly LatLngMovement points;

        public string Name
        {
            get { return name; }
        }

        public LocationTimelineGroup Group
        {
            get { return group; }
        }

        public LatLngMovement Points
        {
            get { return points; }
        }

        /// <summary>
        /// GroupKey and TimelineType read through Group, so a null group makes them, and IsSameAs,
        /// throw NullReferenceException.
        /// </summary>
        public string GroupKey
        {
            get { return Group.Key; }
        }

        public string TimelineType
        {
            get { return Group.TimelineType; }
        }

        public LocationActivityTimelineDetails(string name, LatLngMovement points, LocationTimelineGroup group)
        {
            // The stored name is the result of the shared Left helper with a limit of 16, so
            // IsSameAs compares that result, not the raw argument.
            this.name = name.Left(16);
            this.group = group;
            this.points = points;
        }

        public bool IsSameAs(LocationActivityTimelineDetails timelineDetails)
        {
            // Other group fields take no part; points match when both are null or when the
            // argument's Points.Equals accepts ours.
            return timelineDetails != null
                && timelineDetails.TimelineType == TimelineType
                && timelineDetails.Name == Name
                && timelineDetails.GroupKey == GroupKey
                && (timelineDetails.Points == null ? Points == null : timelineDetails.Points.Equals(Points));
        }
    }
}
