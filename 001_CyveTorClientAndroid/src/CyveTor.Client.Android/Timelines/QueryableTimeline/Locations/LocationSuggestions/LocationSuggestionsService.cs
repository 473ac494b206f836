/*
 * Keeps a cache of place suggestions keyed by map point, persists it through
 * LocationSuggestionsDatabase, and fills it from a background loop that resolves queued points
 * through the web API. StartAsync loads unexpired entries and starts the loop.
 * GetLocationSuggestionAsync answers from the cache or queues the point. The loop then resolves
 * the point, stores the outcome and asks the timeline to reload. Both dictionaries and every
 * database write are guarded by one AsyncLock, and the whole state is saved as a snapshot after
 * each change.
 */
namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared;
    using Oblatix.CyveTor.Shared.AsyncHelpers;
    using Oblatix.CyveTor.Shared.Logging;

    using CyveTor.Client.Android.Providers.Poi.Google;
    using CyveTor.Client.Android.Providers.TimelineSource.Locations.Query;
    using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
    using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;

    using Math = System.Math;

    public class LocationSuggestionsService
    {
        private readonly LocationSuggestionsDatabase locationSuggestionsDatabase;

        private readonly GoogleWebApi googleWebApi;

        private readonly IObserver<ReloadTimelineRequest<LocationHistoryActivity>> reloadTimelineRequestObserver;

        /// <summary>
        /// Resolved points with their suggestion and the time used for expiry. The suggestion is
        /// null when a search succeeded but matched nothing, so the point is not searched again
        /// until the entry expires.
        /// </summary>
        private readonly Dictionary<LatLngPoint, (LocationSuggestion locationSuggestion, DateTime notFoundTime)> cache =
            new Dictionary<LatLngPoint, (LocationSuggestion locationSuggestion, DateTime notFoundTime)>();

        /// <summary>
        /// Points that have been queued but not yet resolved, with the time they were first added;
        /// they are saved as unresolved so they survive a restart.
        /// </summary>
        private readonly Dictionary<LatLngPoint, DateTime> pointsToRetry = new Dictionary<LatLngPoint, DateTime>();

        /// <summary>
        /// Guards the cache, pointsToRetry and every database save; each access in this class takes
        /// it first.
        /// </summary>
        private readonly AsyncLock databaseSaveLock = new AsyncLock();

        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private readonly AsyncQueue<LatLngPoint> pointsToProcessQueue = new AsyncQueue<LatLngPoint>();

        public LocationSuggestionsService(
            LocationSuggestionsDatabase locationSuggestionsDatabase,
            GoogleWebApi googleWebApi,
            IObserver<ReloadTimelineRequest<LocationHistoryActivity>> reloadTimelineRequestObserver)
        {
            this.locationSuggestionsDatabase = locationSuggestionsDatabase;
            this.googleWebApi = googleWebApi;
            this.reloadTimelineRequestObserver = reloadTimelineRequestObserver;
        }

        /// <summary>
        /// Expiry cutoff five days before now. StartAsync keeps entries newer than it, and
        /// HasEntriesToPrune drops entries at or before it.
        /// </summary>
        private DateTime GetMinNearbySearchResultCacheTime() => DateTime.UtcNow.Subtract(TimeSpan.FromDays(5));

        /// <summary>
        /// Must run before points are processed, because it starts the only loop that drains the
        /// queue.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                var document = await this.locationSuggestionsDatabase.GetAsync(cancellationToken).ConfigureAwait(false);
                if (document != null)
                {
                    var minNearbySearchResultCacheTime = this.GetMinNearbySearchResultCacheTime();
                    // Entries at or older than the cutoff are skipped, so a restart also prunes
                    // expired data.
                    foreach (var item in document.ResolvedSuggestions.Where(i => i.TimestampUtc > minNearbySearchResultCacheTime))
                    {
                        this.cache.Add(new LatLngPoint(item.Lat, item.Lng), (new LocationSuggestion(item.Name, item.Vicinity), item.TimestampUtc));
                    }

                    foreach (var item in document.UnresolvedSuggestions.Where(i => i.TimestampUtc > minNearbySearchResultCacheTime))
                    {
                        this.pointsToRetry.Add(new LatLngPoint(item.Lat, item.Lng), item.TimestampUtc);
                    }
                }
            }

            // The loop stops when either StopAsync cancels the service's own source or the
            // caller's start token is cancelled.
            var persistDataToDatabaseCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                this.cancellationTokenSource.Token,
                cancellationToken);

            // Not awaited, so StartAsync returns once loading completes while the loop keeps
            // running.
            this.PersistDataToDatabaseAsync(persistDataToDatabaseCancellationTokenSource.Token).Forget();
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            this.cancellationTokenSource.Cancel();
            return Task.CompletedTask;
        }

        public async Task<LocationSuggestion> GetLocationSuggestionAsync(
            LatLngPoint point,
            CancellationToken cancellationToken)
        {
            using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                // Any cached point closer than 100, as measured by DistanceTo, counts as a match,
                // so nearby points share one lookup.
                var existingPoint = this.cache.Keys.FirstOrDefault(i => i.DistanceTo(point) < 100);
                if (existingPoint != null)
                {
                    // May be null when the cached search found nothing; in that case the point is
                    // not queued again.
                    return this.cache[existingPoint].locationSuggestion;
                }

                this.pointsToProcessQueue.Enqueue(point);
            }

            // A null result means resolution was queued; the reload request sent after a
            // successful lookup lets callers ask again.
            return default;
        }

        public async Task RescheduleUnresolvedSuggestionsAsync(CancellationToken cancellationToken)
        {
            using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                foreach (var item in this.pointsToRetry)
                {
                    // Skips points already waiting so repeated calls do not queue duplicates.
                    if (!this.pointsToProcessQueue.GetUnderlyingQueue().Contains(item.Key))
                    {
                        this.pointsToProcessQueue.Enqueue(item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Removes expired entries from both dictionaries as a side effect, and reports whether
        /// anything was removed so the caller knows to save.
        /// </summary>
        private bool HasEntriesToPrune()
        {
            var minNearbySearchResultCacheTime = this.GetMinNearbySearchResultCacheTime();
            var cacheItemsToRemove = this.cache.Where(i => i.Value.notFoundTime <= minNearbySearchResultCacheTime)
                .ToArray();
            var pointsToRetryToRemove = this.pointsToRetry.Where(i => i.Value <= minNearbySearchResultCacheTime).ToArray();

            if (cacheItemsToRemove.Any())
            {
                this.cache.RemoveRange(cacheItemsToRemove);
            }

            if (pointsToRetryToRemove.Any())
            {
                this.pointsToRetry.RemoveRange(pointsToRetryToRemove);
            }

            return cacheItemsToRemove.Any() || pointsToRetryToRemove.Any();
        }

        private async Task PersistDataToDatabaseAsync(CancellationToken cancellationToken)
        {
            LatLngPoint pointToUpdateCache;
            while (!cancellationToken.IsCancellationRequested)
            {
                // Waits until at least one point is queued, then drains the queue. A cancellation
                // raised here, or by a lock call outside the try, ends the loop.
                await this.pointsToProcessQueue.WaitAsync(cancellationToken).ConfigureAwait(false);

                while (this.pointsToProcessQueue.TryDequeue(out pointToUpdateCache))
                {
                    using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
                    {
                        // Expired entries are removed and saved before each point is handled, so
                        // the cache stays bounded while the loop runs.
                        if (this.HasEntriesToPrune())
                        {
                            await this.PruneAsync(cancellationToken).ConfigureAwait(false);
                        }
                    }

                    using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
                    {
                        // A point may have been resolved after it was queued, for example by an
                        // earlier nearby point, so it is checked again here.
                        var existingPoint = this.cache.Keys.FirstOrDefault(i => i.DistanceTo(pointToUpdateCache) < 100);
                        if (existingPoint != null)
                        {
                            // Leaving through continue disposes the lock before the next point is
                            // taken.
                            continue;
                        }

                        if (this.pointsToRetry.Keys.FirstOrDefault(i => i.DistanceTo(pointToUpdateCache) < 100) ==
                            null)
                        {
                            // Records the point as unresolved and saves it before the network
                            // call, so an interrupted lookup can be retried after a restart.
                            this.pointsToRetry.Add(pointToUpdateCache, DateTime.UtcNow);
                            await this.PruneAsync(cancellationToken).ConfigureAwait(false);
                        }
                    }

                    try
                    {
                        // The network call runs outside the lock so callers are not blocked while
                        // the request is pending.
                        var (status, locationSuggestion) =
                            await this.ResolveSuggestionAsync(pointToUpdateCache, cancellationToken).ConfigureAwait(false);
                        using (await this.databaseSaveLock.LockAsync(cancellationToken).ConfigureAwait(false))
                        {
                            // Either of the two status strings counts as a completed search; the
                            // result is kept for the full five days even when no place was found.
                            if (status == Strings.GetString(20084) || status == Strings.GetString(20087))
                            {
                                // Removes only the exact point that was resolved; a nearby retry
                                // entry stays in place.
                                this.pointsToRetry.Remove(pointToUpdateCache);
                                this.cache.Add(pointToUpdateCache, (locationSuggestion, DateTime.UtcNow));

                                if (locationSuggestion != null)
                                {
                                    // A reload is requested only when a place was actually found.
                                    this.reloadTimelineRequestObserver.OnNext(
                                        new ReloadTimelineRequest<LocationHistoryActivity>());
                                }

                                await this.PruneAsync(cancellationToken).ConfigureAwait(false);
                            }
                            else
                            {
                                this.pointsToRetry.Remove(pointToUpdateCache);
                                this.cache.Add(
                                    pointToUpdateCache,
                                    (locationSuggestion, this.GetMinNearbySearchResultCacheTime() + TimeSpan.FromDays(1)));

                                await this.PruneAsync(cancellationToken).ConfigureAwait(false);

                                new Exception(Strings.GetString(20100) + status).LogException();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from resolution or recording are logged, and the loop moves on to
                        // the next point.
                        ApplicationLog.WriteError(ex);
                    }
                }
            }
        }

        private async Task<(string status, LocationSuggestion locationSuggestion)> ResolveSuggestionAsync(
            LatLngPoint point,
            CancellationToken cancellationToken)
        {
            var (status, searchResults, _) = await this.googleWebApi.GetResponseAsync<NearbySearchResult>(
                point,
                null,
                cancellationToken)
                .ConfigureAwait(false);

            // Relevant results come first because true sorts above false in descending order. Ties
            // are broken by distance rounded to whole units, so 11.6 and 12.4 both become 12 and
            // keep the API's order.
            var filteredResult = searchResults
                .OrderByDescending(r => r.IsRelevantResult())
                .ThenBy(
                    r => Math.Round(
                        point.DistanceTo(new LatLngPoint(r.Geometry.Location.Lat, r.Geometry.Location.Lng)),
                        0,
                        MidpointRounding.AwayFromZero))
                .FirstOrDefault();

            // The suggestion is null when the search returned no results.
            return (
                status,
                filteredResult != null
                    ? new LocationSuggestion(filteredResult.ToPoiDto(), filteredResult.ToPlaceDto())
                    : null);
        }

        /// <summary>
        /// Despite its name, this writes a full snapshot of both dictionaries to the database.
        /// Every caller already holds databaseSaveLock.
        /// </summary>
        private async Task PruneAsync(CancellationToken cancellationToken)
        {
            // Cached entries with a null suggestion are saved with null name and vicinity, and
            // their timestamp is saved as well, so expiry still applies after reloading.
            var document = new LocationSuggestionDocument(
                resolvedSuggestions: this.cache.Select(
                    i => new LocationSuggestionDto(
                        i.Key.Lat,
                        i.Key.Lng,
                        i.Value.locationSuggestion?.Name,
                        i.Value.locationSuggestion?.Vicinity,
                        i.Value.notFoundTime)).ToArray(),
                unresolvedSuggestions: this.pointsToRetry.Select(
                    i => new LocationSuggestionDto(i.Key.Lat, i.Key.Lng, null, null, i.Value)).ToArray());

            await this.locationSuggestionsDatabase.SaveAsync(document, cancellationToken).ConfigureAwait(false);
        }
    }
}
