/*
 * Contract for location event entries, exposing only each entry's UTC timestamp.
 */
using System;

namespace CyveTor.Client.Common.EventDatabase.Locations.Types
{
    public interface ILocationEventDatabaseEntry
    {
        DateTime UtcTimestamp { get; }
    }
}
