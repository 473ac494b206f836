using CyveTor.Client.Android.Stopwatch;
using System;

namespace CyveTor.Client.Android.ServerCommunication.ClientState
{
    public class ClientStateSynchronizationStatusChanged
    {
        public static readonly ClientStateSynchronizationStatusChanged Started = new ClientStateSynchronizationStatusChanged(
            ClientStateSynchronizationStatusChangeType.Started, null, null);

        public static readonly ClientStateSynchronizationStatusChanged Canceled = new ClientStateSynchronizationStatusChanged(
            ClientStateSynchronizationStatusChangeType.Canceled, null, null);

        private readonly ClientStateSynchronizationStatusChangeType changeType;
        private readonly Exception exception;
        private readonly StopwatchContext synchronizedStopwatchState;

        public ClientStateSynchronizationStatusChanged(
            ClientStateSynchronizationStatusChangeType changeType, Exception exception,
            StopwatchContext synchronizedStopwatchState)
        {
            this.changeType = changeType;
            this.synchronizedStopwatchState = synchronizedStopwatchState;
            this.exception = exception;
        }

        public ClientStateSynchronizationStatusChangeType ChangeType
        {
            get { return changeType; }
        }

        public Exception Exception
        {
            get { return exception; }
        }

        public StopwatchContext SynchronizedStopwatchState
        {
            get { return synchronizedStopwatchState; }
        }


        public static ClientStateSynchronizationStatusChanged ErrorOccured(Exception exception)
        {
            return new ClientStateSynchronizationStatusChanged(ClientStateSynchronizationStatusChangeType.ErrorOccured,
                exception, null);
        }

        public static ClientStateSynchronizationStatusChanged Completed(StopwatchContext stopwatchState)
        {
            return new ClientStateSynchronizationStatusChanged(ClientStateSynchronizationStatusChangeType.Completed,
                null, stopwatchState);
        }
    }
}
