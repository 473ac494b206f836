using System;

namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3LastUpdateResource
    {
        public DateTime? UpdatedUtcTime { get; set; }
    }
}
