namespace Oblatix.CyveTor.Shared.Logging.LogEntries
{
    /// <summary>
    /// Log entry for service paused lifecycle method.
    /// </summary>
    public class ServicePausedLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServicePausedLogEntry"/> class.
        /// </summary>
        /// <param name="serviceName">Name of service.</param>
        public ServicePausedLogEntry(string serviceName)
        {
            // The name passed in is stored without checks. The public setter allows later
            // replacement.
            ServiceName = serviceName;
        }

        /// <summary>
        /// Gets or sets service name.
        /// </summary>
        public string ServiceName { get; set; }
    }
}
