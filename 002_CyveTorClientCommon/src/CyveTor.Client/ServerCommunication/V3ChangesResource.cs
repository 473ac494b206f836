namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    public class V3ChangesResource
    {
        public V3TimelineResource Timeline { get; set; }
        public V3ChangeResource[] Changes { get; set; }
    }
}
