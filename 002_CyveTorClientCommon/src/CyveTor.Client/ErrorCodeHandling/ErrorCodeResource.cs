namespace CyveTor.Client.ErrorCodeHandling
{
    public class ErrorCodeResource
    {
        public ErrorCodeResource(string message, string helpUrl)
        {
            Message = message;
            HelpUrl = helpUrl;
        }

        public string Message { get; }

        public string HelpUrl { get; }
    }
}
