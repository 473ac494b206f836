namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.Handlers.Document
{
    /// <summary>
    /// The handlers an application's accessibility events were handled with, kept across events.
    /// </summary>
    public class AccessibilityHandlerInstanceCache
    {
    }
}
