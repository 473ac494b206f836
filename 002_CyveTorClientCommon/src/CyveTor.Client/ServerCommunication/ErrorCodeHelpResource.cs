namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class ErrorCodeHelpResource
    {
        public string Message { get; set; }
        public string HelpUrl { get; set; }
    }
}
