/*
 * Queried location activity with UTC start and end times and a group key; WithUtcTimes yields an
 * activity carrying the given times.
 */
using System;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.Query
{
    public interface ILocationQueriedActivity
    {
        DateTime StartUtcTime { get; }
        DateTime EndUtcTime { get; }
        string GroupKey { get; }

        ILocationQueriedActivity WithUtcTimes(DateTime updatedStartUtcTime, DateTime updatedEndUtcTime);
    }
}
