namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3CommittedChangeResource
    {
        public string PrivateChangeId { get; set; }
        public string PublicChangeId { get; set; }
    }
}
