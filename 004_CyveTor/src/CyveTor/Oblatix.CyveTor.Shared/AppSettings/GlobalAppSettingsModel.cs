namespace Oblatix.CyveTor.Shared.AppSettings
{
    /// <summary>
    /// Names of settings kept by the application's model.
    /// </summary>
    public class GlobalAppSettingsModel
    {
        public string LegacyCallsTimelineKey { get; set; }

        public string LegacyCallsTimelineKey_Local { get; set; }
    }
}
