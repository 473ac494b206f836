namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// The application in the foreground.
    /// </summary>
    public class ActiveApplication
    {
    }

    /// <summary>
    /// What an accessibility handler made of an application's accessibility event.
    /// </summary>
    public class ApplicationHandlerResult
    {
    }
}
