namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.Handlers.Document
{
    /// <summary>
    /// The document open in the foreground application.
    /// </summary>
    public class DocumentInfo
    {
    }

    /// <summary>
    /// The handlers an application's accessibility events were handled with, kept across events.
    /// </summary>
    public class AccessibilityHandlerInstanceCache
    {
    }
}
