namespace Oblatix.CyveTor.Shared.Logging.LogEntries
{
    /// <summary>
    /// Log entry for service start lifecycle method.
    /// </summary>
    public class ServiceStartedLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceStartedLogEntry"/> class.
        /// </summary>
        /// <param name="serviceName">Name of service.</param>
        public ServiceStartedLogEntry(string serviceName)
        {
            // The given name is stored as is and can be changed afterwards through the setter.
            ServiceName = serviceName;
        }

        /// <summary>
        /// Gets or sets service name.
        /// </summary>
        public string ServiceName { get; set; }
    }
}
