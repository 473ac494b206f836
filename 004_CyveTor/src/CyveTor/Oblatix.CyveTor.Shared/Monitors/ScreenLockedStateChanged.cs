namespace Oblatix.CyveTor.Shared.Monitors
{
    /// <summary>
    /// Represents screen locked state changed event.
    /// </summary>
    public class ScreenLockedStateChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLockedStateChanged"/> class.
        /// </summary>
        /// <param name="isLocked">A value indicating whether is locked.</param>
        public ScreenLockedStateChanged(bool isLocked)
        {
            // This is the inverse of user presence. ScreenUsageMonitor sends true when the user is
            // not present.
            IsLocked = isLocked;
        }

        /// <summary>
        /// Gets a value indicating whether is locked.
        /// </summary>
        public bool IsLocked { get; }
    }
}
