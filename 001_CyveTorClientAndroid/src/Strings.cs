/// <summary>
/// The app's string table: the texts and names the code looks up by id.
/// </summary>
internal static class Strings
{
    public static string GetString(int id)
    {
        switch (id)
        {
            case 6307: return "Places"; // PermissionManager: name of the Places feature
            case 6309: return "Datalogger"; // PermissionManager: name of the Datalogger feature
            case 6310: return "Activity tracker"; // PermissionManager: name of the ActivityTracker feature
            case 18608: return "Checking synchronization conditions"; // AndroidSynchronizationScheduler: log text before the server sync
            case 18673: return "Synchronization with the server started"; // AndroidSynchronizationScheduler: log text
            case 18769: return "Waiting for the synchronization to complete"; // AndroidSynchronizationScheduler: log text
            case 18937: return "Synchronization with the server completed"; // AndroidSynchronizationScheduler: log text
            case 19100: return "en"; // AndroidSynchronizationScheduler: the language of the error help asked from the server
            case 19103: return "synchronization"; // AndroidSynchronizationScheduler: tag of the synchronization notifications
            case 19346: return "A synchronization is running; the request waits"; // AndroidSynchronizationScheduler: log text
            case 19896: return Oblatix.CyveTor.Shared.AppSettings.AppSettingsNames.SynchronizeTimelineOnlyWhenOnPower; // ApplicationSettingsUpgradeService: where the legacy bool setting moves to
            case 20084: return "OK"; // LocationSuggestionsService: nearby-search status with results
            case 20087: return "ZERO_RESULTS"; // LocationSuggestionsService: nearby-search status without results
            case 20100: return "Nearby search failed with status "; // LocationSuggestionsService: error text before the status
            case 21256: return "timelines.trackPhoneCalls"; // ApplicationSettingsUpgradeService: legacy bool setting that asks for the PhoneCalls local-store timeline
            case 21279: return "synchronization.onlyWhenOnPower"; // ApplicationSettingsUpgradeService: legacy name of the bool setting moved to 19896
            case 21581: return "Updating tag combinations"; // AndroidSynchronizationScheduler: log text
            case 22227: return "Updating client state"; // AndroidSynchronizationScheduler: log text
            case 22654: return "android:get_usage_stats"; // PermissionManager: the app-op of the usage-stats permission
            case 22662: return "android.settings.USAGE_ACCESS_SETTINGS"; // PermissionManager: the settings screen that grants it
            default: throw new System.ArgumentOutOfRangeException(nameof(id), id, null);
        }
    }
}
