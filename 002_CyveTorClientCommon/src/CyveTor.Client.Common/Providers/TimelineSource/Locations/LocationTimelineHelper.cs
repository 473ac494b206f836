/*
 * Extension methods that read location boundaries, movement and an expiry flag from report groups,
 * changes and activities. Boundaries and movement are built only for the matching group type,
 * "g:lat-lng" or "g:speed", and any other type returns null, so callers must handle null.
 */
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Timelines.ChangeLogs;
using System.Linq;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations
{
    public static class LocationTimelineHelper
    {
        public static LatLngBoundaries ExtractLocations(this ReportGroup group)
        {
            switch (group.GroupType)
            {
                case "g:lat-lng":
                    // The group's Other entries are passed through CreateNonNullValues before the
                    // boundaries are built from them.
                    var latLongProperties = EntityValues.CreateNonNullValues(group.Other.ToArray());
                    return LatLngBoundaries.Create(latLongProperties);
            }
            return null;
        }

        public static LatLngBoundaries ExtractLocations(this Change change)
        {
            // The group type is read from the change's own values under ActivityReportGroupType,
            // not from a ReportGroup.
            switch (change.NewValues.GetValue<string>("ActivityReportGroupType"))
            {
                case "g:lat-lng":
                    return LatLngBoundaries.Create(change.NewValues);
            }
            return null;
        }

        public static LatLngMovement ExtractMovement(this ActivityReportActivity activity, ReportGroup group)
        {
            switch (group.GroupType)
            {
                case "g:speed":
                    // The group only selects the case. The values come from the activity's Other
                    // entries, which are copied into a new dictionary first.
                    var latLongProperties = EntityValues.CreateNonNullValues(new System.Collections.Generic.Dictionary<string, object>(activity.Other).ToArray());
                    return LatLngMovement.Create(latLongProperties);
            }
            return null;
        }

        /// <summary>
        /// Unlike the overloads above, this one makes no group-type check.
        /// </summary>
        public static LatLngBoundaries ExtractLocations(this ActivityReportActivity activity)
        {
            return LatLngBoundaries.Create(new EntityValues(activity.Other));
        }

        public static bool IsExpired(this Change change)
        {
            return change.NewValues.GetValueOrDefault("Expired", false);
        }

    }
}
