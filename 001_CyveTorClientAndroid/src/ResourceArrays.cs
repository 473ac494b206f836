/// <summary>
/// The app's table of numbers, looked up by id.
/// </summary>
internal static class ResourceArrays
{
    public static int GetInt(int id)
    {
        switch (id)
        {
            case 4: return 1; // ArrayAccessHelper: the last index is the length less one
            case 16: return 16; // SystemNotificationBuilder: API level (Jelly Bean) from which notifications have actions
            case 35: return 1000; // CyveTorClientService job id; LegacyCallTimelineUpgrader: changes asked per request
            default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
        }
    }

    public static double GetDouble(int id)
    {
        switch (id)
        {
            case 0: return 5; // AndroidSynchronizationScheduler: minutes between synchronizations that conditions start
            case 1: return 5; // LegacyCallTimelineUpgrader: minutes after which the timeline list is stale
            case 6: return 50; // QueryableLocationTimelineSource: metres between two places
            case 7: return 5; // QueryableLocationTimelineSource: minutes added to now for the end of the query
            case 8: return 10; // QueryableLocationTimelineSource: minutes the last place must last to be written
            case 9: return -2; // QueryableLocationTimelineSource: hours before the last update from which events are read again
            case 10: return 500; // QueryableLocationTimelineSource: worst position accuracy used, in metres
            default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
        }
    }
}
