namespace CyveTor.Client.Android.Synchronization.Events
{
	/// <summary>
	/// Represents a wrapper type for notifying UI components that there was a <see cref="IContext.IsAvailableChanged"/> event in
	/// the current context.
	/// </summary>
	public class ContextStateChangedEvent
	{
		/// <summary>
		/// Readonly and exposed only through a getter, so the availability flag cannot change after
		/// the event is handed to subscribers.
		/// </summary>
		private readonly bool _isContextAvailable;

		/// <summary>
		/// Checks whether the current context is available for use.
		/// </summary>
		public bool IsContextAvailable
		{
			get
			{ 
				return _isContextAvailable; 
			}
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ContextStateChangedEvent"/>.
		/// </summary>
		public ContextStateChangedEvent( bool isContextAvailable )
		{
			_isContextAvailable = isContextAvailable;
		}
	}
}
