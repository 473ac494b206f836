using CyveTor.Client.Android.Synchronization;

internal class SynchronizationRequest
{
	public static SynchronizationRequest Empty
	{
		get
		{
			return new SynchronizationRequest(default(SynchronizationRequestOperation), PendingOperationArguments.Empty);
		}
	}

	public SynchronizationRequestOperation Operations
	{
		get;
		private set;
	}

	public IPendingOperationArguments Arguments
	{
		get;
		private set;
	}

	public SynchronizationRequest(SynchronizationRequestOperation operation, IPendingOperationArguments arguments)
	{
		Operations = operation;
		Arguments = arguments;
	}

	public void QueueNewRequest(SynchronizationRequest other)
	{
		// merge operation
		Operations = Operations | other.Operations;

		// take the other arguments when there is no publish key or the publish keys differ
		if (Arguments.TimelinePublishKey == null
			|| (other.Arguments.TimelinePublishKey != null && Arguments.TimelinePublishKey != other.Arguments.TimelinePublishKey))
		{
			Arguments = other.Arguments;
			return;
		}

		// merge last sequence of any existing request
		if (Arguments.LastSequence == default(int?))
			return;
		if (other.Arguments.LastSequence == default(int?) || Arguments.LastSequence < other.Arguments.LastSequence)
			Arguments.LastSequence = other.Arguments.LastSequence;
	}
}
