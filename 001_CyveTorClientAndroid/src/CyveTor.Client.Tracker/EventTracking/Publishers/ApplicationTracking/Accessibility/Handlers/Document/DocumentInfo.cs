namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.Accessibility.Handlers.Document
{
    /// <summary>
    /// The document open in the foreground application.
    /// </summary>
    public class DocumentInfo
    {
    }
}
