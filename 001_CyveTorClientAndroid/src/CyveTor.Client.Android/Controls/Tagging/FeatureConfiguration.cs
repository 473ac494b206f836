/*
 * Holds fixed feature switches, set once in the static constructor. Every property is get-only, so
 * the values cannot change while the app runs.
 */
namespace CyveTor.Client.Android.Timelines
{
    public static class FeatureConfiguration
    {
        static FeatureConfiguration()
        {
            UsesPhoneCallsPlugin = false;
            ServerTagsEnabled = true;
            LocationsEnabled = true;
            PhoneUsageEnabled = false;
            // PhoneCallsEnabled copies UsesPhoneCallsPlugin, so it must be assigned after it; with
            // these values both are false.
            PhoneCallsEnabled = UsesPhoneCallsPlugin;
        }

        public static bool UsesPhoneCallsPlugin { get; }

        public static bool ServerTagsEnabled { get; }

        public static bool LocationsEnabled { get; }

        public static bool PhoneUsageEnabled { get; }

        public static bool PhoneCallsEnabled { get; }
    }
}
