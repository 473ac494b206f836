using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    /// <summary>
    /// The group an application's activities are tracked under.
    /// </summary>
    public abstract class ApplicationGroupValueProvider
    {
        public abstract string GetGroupName(string packageName);
    }

    public class ApplicationGroupValueProviderImpl : ApplicationGroupValueProvider
    {
        private readonly AndroidApplicationInfoProvider applicationInfoProvider;

        public ApplicationGroupValueProviderImpl(AndroidApplicationInfoProvider applicationInfoProvider)
        {
            this.applicationInfoProvider = applicationInfoProvider;
        }

        public override string GetGroupName(string packageName) => applicationInfoProvider.GetApplicationName(packageName);
    }

    /// <summary>
    /// The group a document's activities are tracked under: the site of a web address, else the document itself.
    /// </summary>
    public class DocumentGroupValueProvider
    {
        public string GetGroupName(string document) => UrlHelper.ExtractUrl(document)?.Host ?? document;
    }
}
