namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3PushResultResource
    {
        public V3TimelineResource Timeline { get; set; }
        public V3CommittedChangeResource[] Committed { get; set; }
    }
}
