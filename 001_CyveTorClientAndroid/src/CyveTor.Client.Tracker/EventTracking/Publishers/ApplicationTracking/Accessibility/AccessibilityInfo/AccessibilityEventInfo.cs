namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.AccessibilityInfo
{
    /// <summary>
    /// An accessibility event of the foreground application.
    /// </summary>
    public class AccessibilityEventInfo
    {
    }

    /// <summary>
    /// A node of the foreground application's accessibility tree.
    /// </summary>
    public class AccessibilityTreeNode
    {
    }

    /// <summary>
    /// What identifies a node of the accessibility tree.
    /// </summary>
    public class AccessibilityNodeIdentificator
    {
    }
}
