namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo
{
    /// <summary>
    /// A node of the foreground application's accessibility tree.
    /// </summary>
    public class AccessibilityTreeNode
    {
    }
}
