namespace Oblatix.CyveTor.Shared.Logging.LogEntries
{
    /// <summary>
    /// Represents broadcast log entry.
    /// </summary>
    public class BroadcastLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastLogEntry"/> class.
        /// </summary>
        /// <param name="intent">Event action.</param>
        public BroadcastLogEntry(string intent)
        {
            // The action text is stored as given and can still be replaced afterwards through the
            // public setter.
            Intent = intent;
        }

        /// <summary>
        /// Gets or sets event action.
        /// </summary>
        public string Intent { get; set; }
    }
}
