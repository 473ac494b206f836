namespace CyveTor.Client.HttpRequestSending
{
    /// <summary>
    /// Decides whether the app may make requests now; throws HttpRequestRestrictionException when it may not.
    /// </summary>
    public interface IHttpRequestRestrictionHandler
    {
        void AssertRestrictions();
    }
}
