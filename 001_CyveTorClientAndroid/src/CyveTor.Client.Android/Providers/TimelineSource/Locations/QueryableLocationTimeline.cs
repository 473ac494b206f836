/*
 * Adapts location history to the queryable timeline contract by handing each step to one of three
 * collaborators. It reports the Locations change-log schema as the only schema it owns.
 * Invalidation goes to the invalidator along with that owned set. An update takes two calls:
 * BeforeUpdateAsync first gets an update state from the writer, and UpdateAsync then reads
 * location data from the source into that state and passes it back to the writer to flush.
 */
using System;
using System.Linq;
using Android.Locations;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Common.Providers.TimelineSource.Locations;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System.Threading.Tasks;
using System.Threading;
using Android.Gms.Location;
using Android.App;
using Android.Content;
using Android.Provider;

namespace CyveTor.Client.Android.Providers.TimelineSource.Locations
{
    public class QueryableLocationTimeline : IQueryableTimeline
    {
        /// <summary>
        /// Stored as interfaces, while the constructor accepts only the concrete location
        /// implementations.
        /// </summary>
        private readonly IQueryableTimelineSource queryableLocationTimelineSource;
        private readonly IQueryableTimelineWriter queryableLocationTimelineWriter;
        private readonly QueryableLocationTimelineInvalidator queryableLocationTimelineInvalidator;

        public QueryableLocationTimeline(
            QueryableLocationTimelineSource timelineSource,
            QueryableLocationTimelineWriter timelineWriter,
            QueryableLocationTimelineInvalidator timelineInvalidator)
        {
            this.queryableLocationTimelineSource = timelineSource;
            this.queryableLocationTimelineWriter = timelineWriter;
            this.queryableLocationTimelineInvalidator = timelineInvalidator;

        }
        /// <summary>
        /// A new one-element array is built on each call, so callers cannot change a shared copy.
        /// </summary>
        public ChangeLogSchema[] GetOwnedSchemas()
        {
            return new ChangeLogSchema[] { ChangeLogSchemas.Locations };
        }

        public Task<string[]> InvalidateAsync(Timeline[] localTimelines, ChangeLogSchema[] trackedSchemas, CancellationToken cancellationToken)
        {
            ChangeLogSchema[] ownedSchemas = this.GetOwnedSchemas();

            // The owned schemas from GetOwnedSchemas go along with the caller's tracked schemas;
            // the false flag is passed unchanged, and the invalidator's string array is returned
            // as is.
            return this.queryableLocationTimelineInvalidator.InvalidateAsync(
                localTimelines,
                trackedSchemas,
                ownedSchemas,
                false,
                cancellationToken);
        }

        public Task<IQueryableTimelineUpdateState> BeforeUpdateAsync(string[] timelineKeys, DateTime updateStartUtcTime, CancellationToken cancellationToken)
        {
            // The returned state must be passed to UpdateAsync; its UpdateStartUtcTime bounds the
            // later query.
            return this.queryableLocationTimelineWriter.PrepareAsync(timelineKeys, updateStartUtcTime, cancellationToken);
        }

        public async Task UpdateAsync(IQueryableTimelineUpdateState updateState, DateTime? lastActivityUtcTime,
            CancellationToken cancellationToken)
        {
            // The query covers lastActivityUtcTime, which may be null, up to the state's start
            // time, and ToArray fully reads the source before any write starts.
            object[] dateBetweenUpdatesAndLastActivity =
                this.queryableLocationTimelineSource.Query(updateState, lastActivityUtcTime,
                    updateState.UpdateStartUtcTime, cancellationToken).ToArray();

            await this.queryableLocationTimelineWriter.FlushAsync(updateState, lastActivityUtcTime,
                dateBetweenUpdatesAndLastActivity, cancellationToken).ConfigureAwait(false);
        }
    }
}
