namespace Oblatix.CyveTor.Shared.AppSettings
{
    using System.Collections.Generic;

    /// <summary>
    /// Names of the application settings, and the values they have until set.
    /// </summary>
    public static class AppSettingsNames
    {
        public const string SynchronizeTimelineOnlyWhenOnPower = "synchronization.timelineOnlyWhenOnPower";
        public const string IconCacheDir = "poi.iconCacheDir";
        public const string GooglePlayPlacesDetectionEventSource_LocationTracking_LocationPriority = "places.googlePlay.locationTracking.priority";
        public const string GooglePlayPlacesDetectionEventSource_LocationTracking_IntervalInSec = "places.googlePlay.locationTracking.intervalInSec";
        public const string GooglePlayPlacesDetectionEventSource_LocationTracking_FastestIntervalInSec = "places.googlePlay.locationTracking.fastestIntervalInSec";
        public const string GooglePlayPlacesDetectionEventSource_LocationTracking_MaxWaitTimeInSec = "places.googlePlay.locationTracking.maxWaitTimeInSec";
        public const string GooglePlayPlacesDetectionEventSource_ActivityTracking_ScanIntervalInSec = "places.googlePlay.activityTracking.scanIntervalInSec";
        public const string GoogleApiUrl = "places.googleApi.url";
        public const string GoogleApiKey = "places.googleApi.key";

        public static readonly IReadOnlyDictionary<string, object> Defaults = new Dictionary<string, object>
        {
            { GooglePlayPlacesDetectionEventSource_LocationTracking_LocationPriority, 102 }, // balanced power and accuracy
            { GooglePlayPlacesDetectionEventSource_LocationTracking_IntervalInSec, 120 },
            { GooglePlayPlacesDetectionEventSource_LocationTracking_FastestIntervalInSec, 60 },
            { GooglePlayPlacesDetectionEventSource_LocationTracking_MaxWaitTimeInSec, 600 },
            { GooglePlayPlacesDetectionEventSource_ActivityTracking_ScanIntervalInSec, 120 },
            { GoogleApiUrl, "https://maps.googleapis.com/" },
            { GoogleApiKey, "" },
        };
    }
}
