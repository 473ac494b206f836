namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3TimelinesResource
    {
        public V3TimelineResource[] Timelines { get; set; }
    }
}
