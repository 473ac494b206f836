/*
 * Maps a Play Services DetectedActivity type code to a fixed uppercase label, one label for each
 * of the eight known constants.
 */
using Android.Gms.Location;

namespace CyveTor.Client.Android.LocationTracking.ActivityDetection
{
    public static class DetectedActivityExtensions
    {
        public static string GetActivityString(this DetectedActivity detectedActivity)
        {
            // The switch is on the raw integer Type, so any value that matches none of the listed
            // constants falls through to default.
            switch (detectedActivity.Type)
            {
                case DetectedActivity.InVehicle: return "IN_VEHICLE";
                case DetectedActivity.OnBicycle: return "ON_BICYCLE";
                case DetectedActivity.OnFoot: return "ON_FOOT";
                case DetectedActivity.Running: return "RUNNING";
                case DetectedActivity.Still: return "STILL";
                case DetectedActivity.Tilting: return "TILTING";
                case DetectedActivity.Walking: return "WALKING";
                case DetectedActivity.Unknown: return "UNKNOWN";
                // An unlisted code still yields a string with the number appended, for example
                // type 99 gives "UNKNOWN (99)", so this method never returns null.
                default: return $"UNKNOWN ({detectedActivity.Type})";
            }
        }
    }
}
