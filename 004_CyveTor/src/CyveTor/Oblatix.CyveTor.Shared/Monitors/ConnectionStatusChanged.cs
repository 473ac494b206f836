namespace Oblatix.CyveTor.Shared.Monitors
{
    /// <summary>
    /// Represents connection status changed event.
    /// </summary>
    public class ConnectionStatusChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStatusChanged"/> class.
        /// </summary>
        /// <param name="newStatus">New connection status.</param>
        /// <param name="oldStatus">Old connection status.</param>
        public ConnectionStatusChanged(ConnectionStatus newStatus, ConnectionStatus oldStatus)
        {
            // Argument order is new status first, then old. Swapping them inverts the reported
            // change.
            NewStatus = newStatus;
            OldStatus = oldStatus;
        }

        /// <summary>
        /// Gets old connection status.
        /// </summary>
        public ConnectionStatus OldStatus { get; }

        /// <summary>
        /// Gets new connection status.
        /// </summary>
        public ConnectionStatus NewStatus { get; }
    }
}
