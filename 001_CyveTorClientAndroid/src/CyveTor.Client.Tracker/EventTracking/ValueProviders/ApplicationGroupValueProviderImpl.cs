namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    public class ApplicationGroupValueProviderImpl : ApplicationGroupValueProvider
    {
    }
}
