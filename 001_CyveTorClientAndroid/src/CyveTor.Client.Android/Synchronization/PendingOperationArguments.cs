namespace CyveTor.Client.Android.Synchronization
{
	public class PendingOperationArguments : IPendingOperationArguments
	{
		/// <summary>
		/// Gets an instance without any arguments.
		/// </summary>
		public static PendingOperationArguments Empty
		{
			get
			{
				// Builds a new instance on every access because both properties are publicly
				// settable. A shared instance altered by one caller would leak into every other
				// use of Empty.
				return new PendingOperationArguments(null, null);
			}
		}

		/// <summary>
		/// Gets the timeline publish key arguments for the pending sync operation.
		/// </summary>
		/// <remarks>Applies to <see cref="SynchronizationRequestOperation.UploadTimeline"/> only.</remarks>
		public string TimelinePublishKey
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the last sequence information for the pending sync operation.
		/// </summary>
		/// <remarks>Applies to <see cref="SynchronizationRequestOperation.PartialDownload"/> only.</remarks>
		public int? LastSequence
		{
			get;
			set;
		}

		public PendingOperationArguments( string timelinePublishKey, int? lastSequence )
		{
			TimelinePublishKey = timelinePublishKey;
			// Null means no last sequence was supplied.
			LastSequence = lastSequence;
		}
	}
}
