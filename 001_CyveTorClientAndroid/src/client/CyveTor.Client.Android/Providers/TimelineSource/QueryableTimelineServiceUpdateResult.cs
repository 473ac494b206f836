using System;
using System.Collections.Generic;

namespace CyveTor.Client.Android.Providers.TimelineSource
{
    public class QueryableTimelineServiceUpdateResult
    {
        public bool RequiresSynchronization { get; private set; }
        public Dictionary<string, Exception> ErrorsByTimelineKey = new Dictionary<string, Exception>();
    }
}
