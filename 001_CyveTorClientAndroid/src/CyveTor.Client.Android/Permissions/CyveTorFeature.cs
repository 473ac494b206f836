namespace CyveTor.Client.Android.Permissions
{
    public enum CyveTorFeature
    {
        PhoneCalls,
        Locations,
        PhoneUsage,
        None,
        Datalogger,
        Places,
        ActivityTracker,
    }
}
