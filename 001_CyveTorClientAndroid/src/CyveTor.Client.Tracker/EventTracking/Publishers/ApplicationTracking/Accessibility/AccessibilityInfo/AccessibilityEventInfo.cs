namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo
{
    /// <summary>
    /// An accessibility event of the foreground application.
    /// </summary>
    public class AccessibilityEventInfo
    {
    }
}
