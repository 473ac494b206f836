namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3LinkResource
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }
}
