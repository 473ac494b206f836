namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// The application in the foreground.
    /// </summary>
    public class ActiveApplication
    {
    }
}
