namespace Oblatix.CyveTor.Shared.Logging.LogEntries
{
    /// <summary>
    /// Log entry for service created lifecycle method.
    /// </summary>
    public class ServiceCreatedLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceCreatedLogEntry"/> class.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        public ServiceCreatedLogEntry(string serviceName)
        {
            // The name is stored unchanged and stays settable afterwards through the public
            // setter.
            ServiceName = serviceName;
        }

        /// <summary>
        /// Gets or sets service name.
        /// </summary>
        public string ServiceName { get; set; }
    }
}
