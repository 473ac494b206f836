namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3TimelineResource
    {
        public string TimelineKey { get; set; }
        public string UpdateProtocol { get; set; }

        /// <summary>The id of the last public change of the master, or null.</summary>
        public string LastChangeId { get; set; }

        public V3EnvironmentResource HomeEnvironment { get; set; }
        public V3SchemaResource Schema { get; set; }
        public V3LastUpdateResource LastUpdate { get; set; }
        public V3LinksResource Links { get; set; }
    }
}
