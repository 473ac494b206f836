using System;

namespace CyveTor.Client.Synchronization
{
    [Flags]
    public enum TimelineSynchronizationDirection
    {
        FromServerToLocal = 1,
        FromLocalToServer = 2,
        Both = FromServerToLocal | FromLocalToServer
    }
}
