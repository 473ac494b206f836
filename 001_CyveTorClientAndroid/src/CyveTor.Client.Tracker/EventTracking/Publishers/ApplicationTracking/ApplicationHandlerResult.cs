namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// What an accessibility handler made of an application's accessibility event.
    /// </summary>
    public class ApplicationHandlerResult
    {
    }
}
