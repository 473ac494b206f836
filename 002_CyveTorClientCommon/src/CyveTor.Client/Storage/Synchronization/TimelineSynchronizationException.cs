using System;

namespace CyveTor.Client.Storage.Synchronization
{
    public class TimelineSynchronizationException : Exception
    {
        public TimelineSynchronizationException(string message) : base(message)
        {
        }
    }
}
