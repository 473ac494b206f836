using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Timelines.ChangeLogs;
using System.Linq;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations
{
    public class LocationTimelineHelper
    {
        public static LatLngBoundaries ExtractLocations(ReportGroup group)
        {
            switch (group.GroupType)
            {
                case "g:lat-lng":
                    var latLongProperties = EntityValues.CreateNonNullValues(group.Other.ToArray().ToArray());
                    return new LatLngBoundaries(latLongProperties);
            }
            return null;
        }

        public static LatLngBoundaries ExtractLocations(Change change)
        {
            switch (change.NewValues.GetValue<string>("ActivityReportGroupType"))
            {
                case "g:lat-lng":
                    return new LatLngBoundaries(change.NewValues);
            }
            return null;
        }

        public static LatLngMovement ExtractMovement(ActivityReportActivity activity, ReportGroup group)
        {
            switch (group.GroupType)
            {
                case "g:speed":
                    var latLongProperties = EntityValues.CreateNonNullValues(new System.Collections.Generic.Dictionary<string, object>(activity.Other).ToArray());
                    return new LatLngMovement(latLongProperties);
            }
            return null;
        }

        public static bool IsExpired(Change change)
        {
            return change.NewValues.GetValueOrDefault("Expired", false);
        }

    }
}
