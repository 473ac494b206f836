namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// Where a synchronized timeline's master lives: on the server, or on this device.
    /// </summary>
    public static class TimelineHome
    {
        public const string Server = "Server";
        public const string Device = "Device";
    }
}
