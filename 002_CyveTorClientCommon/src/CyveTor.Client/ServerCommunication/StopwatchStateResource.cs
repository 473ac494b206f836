using System;

namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class StopwatchStateResource
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset StartTime { get; set; }
    }
}
