namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    /// <summary>
    /// The group an application's activities are tracked under.
    /// </summary>
    public abstract class ApplicationGroupValueProvider
    {
    }
}
