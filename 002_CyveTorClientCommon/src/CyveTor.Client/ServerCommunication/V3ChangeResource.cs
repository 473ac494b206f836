using System.Collections.Generic;

namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3ChangeResource
    {
        public string ChangeId { get; set; }
        public int EntityType { get; set; }
        public int EntityId { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }
}
