namespace Oblatix.CyveTor.Shared.Monitors
{
    using Android.Content;

    /// <summary>
    /// Represents broadcast receiver captured event.
    /// </summary>
    public class BroadcastReceived
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastReceived"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public BroadcastReceived(Context context, Intent intent)
        {
            // Keeps the context and intent passed to OnReceive. Subscribers read the action and
            // extras from Intent.
            Context = context;
            Intent = intent;
        }

        /// <summary>
        /// Gets current context.
        /// </summary>
        public Context Context { get; private set; }

        /// <summary>
        /// Gets event action.
        /// </summary>
        public Intent Intent { get; private set; }
    }
}
