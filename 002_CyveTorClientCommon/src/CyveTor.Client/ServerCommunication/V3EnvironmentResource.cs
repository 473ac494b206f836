namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3EnvironmentResource
    {
        public string EnvironmentId { get; set; }
    }
}
