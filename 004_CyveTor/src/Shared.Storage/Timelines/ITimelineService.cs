namespace Shared.Storage.Timelines
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.Logging;
    using Oblatix.CyveTor.Shared.SystemInformation;

    using Shared.Storage.Databases.Sql.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;

    public interface ITimelineService
    {
        Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken);

        Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken);

        Task<Timeline> CreateTimelineAsync(CreateTimeline createTimeline, CancellationToken cancellationToken);

        Task DeleteTimelineAsync(string timelineKey, string reason, SystemEnvironment environment, CancellationToken cancellationToken);

        /// <summary>
        /// Writes changes made on this device: on a synchronized timeline they stay private until the master takes them.
        /// </summary>
        Task<Timeline> AddChangesAsync(Timeline timeline, Change[] changes, TimelinePropertyUpdates propertyUpdates, SystemEnvironment environment, bool raiseSavedEvent, CancellationToken cancellationToken);

        Task<TimelineChanges> GetChangesAsync(string timelineKey, List<RandomSequence> changeIds, CancellationToken cancellationToken);

        /// <summary>
        /// At most count changes whose sequence is above fromSequence and at most toSequence.
        /// </summary>
        Task<TimelineChanges> GetChangesAsync(string timelineKey, long fromSequence, long toSequence, int count, CancellationToken cancellationToken);

        Task<Timeline> SetPropertyUpdatesAsync(Timeline timeline, TimelinePropertyUpdates propertyUpdates, CancellationToken cancellationToken);

        /// <summary>
        /// The id of the entity of the type whose key (EntityPropertyNames.Key) is entityKey, or null.
        /// </summary>
        Task<int?> GetEntityIdByEntityKeyAsync(string timelineKey, EntityTypes entityType, string entityKey, CancellationToken cancellationToken);

        /// <summary>The changes of the timeline not yet taken by its master.</summary>
        Task<Change[]> GetPrivateChangesAsync(string timelineKey, CancellationToken cancellationToken);

        /// <summary>The master took the private changes and gave them public ids; it is at lastMasterChangeSequence.</summary>
        Task<Timeline> CommitPrivateChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken);

        /// <summary>Changes of the master that this timeline has not had yet.</summary>
        Task<Timeline> AddPublicChangesAsync(string timelineKey, Change[] changes, long? lastMasterChangeSequence, CancellationToken cancellationToken);
    }

    /// <summary>
    /// The timelines stored on this device; each save is published as a TimelineSavedEvent.
    /// </summary>
    public class LocalTimelineService : ITimelineService
    {
        public const string SystemUser = "System";

        private readonly ITimelineDatabase _database;
        private readonly IObserver<TimelineSavedEvent> _timelineSavedObserver;

        public LocalTimelineService(ITimelineDatabase database, IObserver<TimelineSavedEvent> timelineSavedObserver)
        {
            _database = database;
            _timelineSavedObserver = timelineSavedObserver;
        }

        public Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken) => _database.GetTimelinesAsync(cancellationToken);

        public Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken) => _database.GetTimelineAsync(timelineKey, cancellationToken);

        public async Task<Timeline> CreateTimelineAsync(CreateTimeline createTimeline, CancellationToken cancellationToken)
        {
            var timeline = await _database.CreateTimelineAsync(createTimeline, cancellationToken).ConfigureAwait(false);
            _timelineSavedObserver.OnNext(new TimelineSavedEvent(null, timeline));
            return timeline;
        }

        public async Task DeleteTimelineAsync(string timelineKey, string reason, SystemEnvironment environment, CancellationToken cancellationToken)
        {
            var timeline = await _database.GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false);
            if (timeline == null)
            {
                return;
            }

            ApplicationLog.WriteInfo($"Deleting timeline {timeline.Schema.Type.Name} {timelineKey} ({reason}).");
            await _database.DeleteTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false);
            _timelineSavedObserver.OnNext(new TimelineSavedEvent(timeline, null));
        }

        public async Task<Timeline> AddChangesAsync(Timeline timeline, Change[] changes, TimelinePropertyUpdates propertyUpdates, SystemEnvironment environment, bool raiseSavedEvent, CancellationToken cancellationToken)
        {
            var saved = await _database.AddChangesAsync(timeline.TimelineKey, changes, timeline.PrivateChangeLog != null, propertyUpdates?.Values, cancellationToken).ConfigureAwait(false);
            if (raiseSavedEvent)
            {
                _timelineSavedObserver.OnNext(new TimelineSavedEvent(timeline, saved));
            }

            return saved;
        }

        public async Task<TimelineChanges> GetChangesAsync(string timelineKey, List<RandomSequence> changeIds, CancellationToken cancellationToken)
        {
            var changes = await _database.GetChangesAsync(timelineKey, false, cancellationToken).ConfigureAwait(false);
            return new TimelineChanges(await GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false), changes.Where(c => changeIds.Contains(c.ChangeId)).ToArray());
        }

        public async Task<TimelineChanges> GetChangesAsync(string timelineKey, long fromSequence, long toSequence, int count, CancellationToken cancellationToken)
        {
            var changes = await _database.GetChangesAsync(timelineKey, false, cancellationToken).ConfigureAwait(false);
            return new TimelineChanges(
                await GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false),
                changes.Where(c => c.ChangeId.Sequence > fromSequence && c.ChangeId.Sequence <= toSequence).Take(count).ToArray());
        }

        public async Task<Timeline> SetPropertyUpdatesAsync(Timeline timeline, TimelinePropertyUpdates propertyUpdates, CancellationToken cancellationToken)
        {
            var saved = await _database.SetPropertiesAsync(timeline.TimelineKey, propertyUpdates.Values, cancellationToken).ConfigureAwait(false);
            _timelineSavedObserver.OnNext(new TimelineSavedEvent(timeline, saved));
            return saved;
        }

        public async Task<int?> GetEntityIdByEntityKeyAsync(string timelineKey, EntityTypes entityType, string entityKey, CancellationToken cancellationToken)
        {
            var changes = await _database.GetChangesAsync(timelineKey, false, cancellationToken).ConfigureAwait(false);
            return changes
                .Where(c => c.EntityType == entityType)
                .GroupBy(c => c.EntityId)
                .Select(g => g.Last())
                .Where(c => !c.IsDeletion && c.NewValues.GetValue<string>(EntityPropertyNames.Key) == entityKey)
                .Select(c => (int?)c.EntityId)
                .FirstOrDefault();
        }

        public Task<Change[]> GetPrivateChangesAsync(string timelineKey, CancellationToken cancellationToken) => _database.GetChangesAsync(timelineKey, true, cancellationToken);

        public async Task<Timeline> CommitPrivateChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken)
        {
            var before = await GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false);
            var saved = await _database.CommitChangesAsync(timelineKey, privateToPublicIds, lastMasterChangeSequence, cancellationToken).ConfigureAwait(false);
            _timelineSavedObserver.OnNext(new TimelineSavedEvent(before, saved));
            return saved;
        }

        public async Task<Timeline> AddPublicChangesAsync(string timelineKey, Change[] changes, long? lastMasterChangeSequence, CancellationToken cancellationToken)
        {
            var before = await GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false);
            await _database.AddChangesAsync(timelineKey, changes, false, null, cancellationToken).ConfigureAwait(false);
            var saved = await _database.CommitChangesAsync(timelineKey, new KeyValuePair<RandomSequence, RandomSequence>[0], lastMasterChangeSequence, cancellationToken).ConfigureAwait(false);
            _timelineSavedObserver.OnNext(new TimelineSavedEvent(before, saved));
            return saved;
        }
    }
}
