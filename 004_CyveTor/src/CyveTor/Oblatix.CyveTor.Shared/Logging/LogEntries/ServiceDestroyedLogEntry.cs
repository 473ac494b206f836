namespace Oblatix.CyveTor.Shared.Logging.LogEntries
{
    /// <summary>
    /// Log entry for service destroyed lifecycle method.
    /// </summary>
    public class ServiceDestroyedLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDestroyedLogEntry"/> class.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        public ServiceDestroyedLogEntry(string serviceName)
        {
            // The name is kept exactly as passed in. Callers may later overwrite it through the
            // public setter.
            ServiceName = serviceName;
        }

        /// <summary>
        /// Gets or sets service name.
        /// </summary>
        public string ServiceName { get; set; }
    }
}
