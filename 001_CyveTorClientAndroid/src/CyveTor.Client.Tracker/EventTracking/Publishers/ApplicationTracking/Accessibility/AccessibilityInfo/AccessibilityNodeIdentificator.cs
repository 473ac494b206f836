namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo
{
    /// <summary>
    /// What identifies a node of the accessibility tree.
    /// </summary>
    public class AccessibilityNodeIdentificator
    {
    }
}
