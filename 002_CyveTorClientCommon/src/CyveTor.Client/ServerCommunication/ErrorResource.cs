namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class ErrorResource
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
