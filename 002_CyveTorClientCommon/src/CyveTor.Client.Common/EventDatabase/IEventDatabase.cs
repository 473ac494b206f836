/*
 * Declares asynchronous storage of timestamped, named events: adding one with arbitrary content,
 * reading those within a UTC window in either order, and deleting by context up to a time.
 */
using System.Threading;
using System.Threading.Tasks;
using System;

namespace CyveTor.Client.Common.EventDatabase.Sqlite
{
    public interface IEventDatabase
    {
        Task AddEventAsync(DateTime utcTimestamp, string name, object content, CancellationToken cancellationToken);

        Task<Tuple<string, string>[]> GetEventsAsync(DateTime fromUtcTimestamp, DateTime toUtcTimestamp, bool orderAscending, CancellationToken cancellationToken);

        Task DeleteEventsAsync(string context, DateTime toUtcTimestamp, CancellationToken cancellationToken);
    }
}
