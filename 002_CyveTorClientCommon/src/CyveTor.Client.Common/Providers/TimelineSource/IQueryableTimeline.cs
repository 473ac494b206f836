/*
 * Defines a timeline update cycle built around a shared update state. BeforeUpdateAsync or
 * PrepareAsync creates that state for a set of timeline keys and a UTC start time. The same state
 * is then passed to Query, which yields activities within an end-time window, and to UpdateAsync
 * or FlushAsync, which also take an optional last-activity time. The state holds replaceable
 * timelines and a synchronization flag that this interface can set but never clear.
 */
using System.Threading.Tasks;
using System.Threading;

namespace CyveTor.Client.Common.Providers.TimelineSource
{
    public interface IQueryableTimeline
    {
        Task<IQueryableTimelineUpdateState> BeforeUpdateAsync(string[] timelineKeys, System.DateTime updateStartUtcTime,
            CancellationToken token);

        Task<string[]> InvalidateAsync(global::Shared.Storage.Timelines.Timeline[] localTimelines,
            global::Shared.Storage.Timelines.ChangeLogs.Schema.ChangeLogSchema[] trackedSchemas,
            CancellationToken cancellationToken);

        Task UpdateAsync(IQueryableTimelineUpdateState updateState, System.DateTime? lastActivityUtcTime, CancellationToken cancellationToken);
    }

    public interface IQueryableTimelineUpdateState
    {
        System.DateTime UpdateStartUtcTime { get; }

        global::Shared.Storage.Timelines.Timeline[] Timelines { get; }
        bool RequiresSynchronization { get; }

        void SetTimelines(global::Shared.Storage.Timelines.Timeline[] updatedTimelines);
        void SetRequiresSynchronization();
    }

    public interface IQueryableTimelineSource
    {
        /// <summary>
        /// minActivityEndTime is nullable, so the window may have no lower bound, while
        /// maxActivityEndTime is always required.
        /// </summary>
        System.Collections.Generic.IEnumerable<object> Query(IQueryableTimelineUpdateState updateState, 
            System.DateTime? minActivityEndTime, System.DateTime maxActivityEndTime, CancellationToken cancellationToken);
    }

    public interface IQueryableTimelineWriter
    {
        Task<IQueryableTimelineUpdateState> PrepareAsync(string[] timelineKeys, System.DateTime updateStartUtcTime, CancellationToken cancellationToken);

        Task FlushAsync(IQueryableTimelineUpdateState updateState, System.DateTime? lastActivityUtcTime,
            System.Collections.Generic.IEnumerable<object> activities, CancellationToken cancellationToken);
    }
}
