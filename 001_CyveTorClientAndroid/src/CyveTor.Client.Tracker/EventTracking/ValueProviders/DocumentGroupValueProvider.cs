namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    /// <summary>
    /// The group a document's activities are tracked under: the site of a web address, else the document itself.
    /// </summary>
    public class DocumentGroupValueProvider
    {
    }
}
