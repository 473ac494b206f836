using System;

namespace CyveTor.Client.Common.Providers.TimelinePreview
{
    /// <summary>
    /// A server timeline belongs to another device than the one asked for.
    /// </summary>
    public class InvalidRemoteTimelineEnvironmentException : Exception
    {
        public InvalidRemoteTimelineEnvironmentException(string message) : base(message)
        {
        }
    }
}
