/*
 * Exception type with the three usual constructors; it carries no data beyond Exception's message
 * and inner exception.
 */
using System;

namespace CyveTor.Client.Common.Providers.TimelineSource
{
    public class TimelineNotYetSynchronizedException : Exception
    {
        public TimelineNotYetSynchronizedException()
        {
        }

        public TimelineNotYetSynchronizedException(string message) : base(message)
        {
        }

        public TimelineNotYetSynchronizedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
