/*
 * Exposes a locally stored timeline through the IQueryableTimeline interface by delegating to a
 * source, a writer and an invalidator passed into the constructor. Invalidation combines the
 * caller's tracked schemas with the three schemas this timeline owns. An update is two calls in
 * order: BeforeUpdateAsync has the writer prepare a state, and UpdateAsync then queries the source
 * with that state and hands the results back to the writer to flush.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Common.Providers.TimelineSource;
using Shared.Storage;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    public class QueryableLocalStoreTimeline : IQueryableTimeline
    {
        private readonly IQueryableTimelineSource _timelineSource;
        private readonly IQueryableTimelineWriter _timelineWriter;
        private readonly QueryableLocalStoreTimelineInvalidator _timelineInvalidator;

        public QueryableLocalStoreTimeline(QueryableLocalStoreTimelineSource timelineSource, 
            QueryableLocalStoreTimelineWriter timelineWriter,
            QueryableLocalStoreTimelineInvalidator timelineInvalidator)
        {
            _timelineSource = timelineSource;
            _timelineWriter = timelineWriter;
            _timelineInvalidator = timelineInvalidator;
        }

        /// <summary>
        /// Returns the three schemas this timeline owns; InvalidateAsync passes this set to the
        /// invalidator, so any schema added here also changes what invalidation covers.
        /// </summary>
        public global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchema[] GetOwnedSchemas()
        {
            return new [] 
            {
                global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchemas.Application,
                global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchemas.Document,
                global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchemas.ComputerUsage,
            };
        }

        public Task<string[]> InvalidateAsync(Timeline[] localTimelines, global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchema[] trackedSchemas, CancellationToken cancellationToken)
        {
            // The invalidator receives both the caller's tracked schemas and this timeline's owned
            // schemas; the boolean argument is always true here.
            return _timelineInvalidator.InvalidateAsync(localTimelines, trackedSchemas, GetOwnedSchemas(), true, cancellationToken);
        }

        public Task<IQueryableTimelineUpdateState> BeforeUpdateAsync(string[] timelineKeys, System.DateTime updateStartUtcTime, CancellationToken cancellationToken)
        {
            // The returned state carries UpdateStartUtcTime, which UpdateAsync later uses as the
            // upper bound of its query.
            return _timelineWriter.PrepareAsync(timelineKeys, updateStartUtcTime, cancellationToken);
        }
        
        public async Task UpdateAsync(IQueryableTimelineUpdateState updateState, System.DateTime? lastActivityUtcTime, CancellationToken cancellationToken)
        {
            // The query range runs from lastActivityUtcTime, which may be null, to the start time
            // captured in BeforeUpdateAsync; ToArray runs the whole query before the flush starts,
            // so the writer gets a complete array.
            object[] dict = _timelineSource.Query(updateState, lastActivityUtcTime, updateState.UpdateStartUtcTime, cancellationToken).ToArray();
            await _timelineWriter.FlushAsync(updateState, lastActivityUtcTime, dict, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
