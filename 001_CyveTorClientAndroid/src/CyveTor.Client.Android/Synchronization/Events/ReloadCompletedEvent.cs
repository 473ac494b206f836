using System;
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Synchronization.Events
{
	/// <summary>
	/// Represents a wrapper type over a <see cref="SynchronizationManager"/> reload event.
	/// </summary>
	public class ReloadCompletedEvent<T> where T : IActivityEntity
	{
		/// <summary>
		/// Gets the underlying exception on the reload event.
		/// </summary>
		public Exception Exception
		{
			// Private setters mean both values are fixed by whichever constructor ran.
			get;
			private set;
		}

		/// <summary>
		/// Gets the number of items that were displayed on reload.
		/// </summary>
		public int DisplayedItemsCount
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ReloadCompletedEvent"/>.
		/// </summary>
		public ReloadCompletedEvent( int displayedItemsCount )
		{
			DisplayedItemsCount = displayedItemsCount;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ReloadCompletedEvent"/>.
		/// </summary>
		public ReloadCompletedEvent( Exception exception )
		{
			// The count constructor leaves Exception null, so it is non-null only when built here
			// with a non-null exception. A failed reload always reports zero displayed items.
			Exception = exception;
			DisplayedItemsCount = 0;
		}
	}
}
