namespace Oblatix.CyveTor.Shared.Monitors
{
    using Android.Views;

    /// <summary>
    /// Describes the current screen or screensaver state.
    /// </summary>
    public class ScreenUsageChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenUsageChanged"/> class.
        /// </summary>
        /// <param name="screenState">Screen state.</param>
        public ScreenUsageChanged(ScreenState screenState)
        {
            // Carries only the new state. A subscriber that needs the previous state must keep its
            // own copy.
            NewStatus = screenState;
        }

        /// <summary>
        /// Gets new status.
        /// </summary>
        public ScreenState NewStatus { get; }
    }
}
