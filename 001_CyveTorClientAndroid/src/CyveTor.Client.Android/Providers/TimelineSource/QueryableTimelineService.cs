using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.AsyncHelpers;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using static Oblatix.CyveTor.Shared.Clock;
using Oblatix.CyveTor.Shared.Helpers;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;

namespace CyveTor.Client.Android.Providers.TimelineSource
{
    public class QueryableTimelineService : IStartupService
    {
        private readonly GlobalAppSettings appSettings;
        private readonly ITimelineService timelineService;
        private readonly QueryableTimelinePropertyProvider timelinePropertyProvider;
        private readonly Dictionary<IQueryableTimeline, string[]> timelinesUpdatedSinceLastActivityMap = new Dictionary<IQueryableTimeline, string[]>();
        private readonly AsyncLock updateLock = new AsyncLock();
        private readonly AsyncLock upgradeLock = new AsyncLock();
        private CancellationTokenSource updateCancellationTokenSource;
        private readonly IDisposable timelineInitializedSubscription;
        private readonly IQueryableTimeline[] queryableTimelines;

        public static readonly ChangeLogSchema[] AllSchemas
            = {
                ChangeLogSchemas.PhoneCalls,
                ChangeLogSchemas.Locations,
                ChangeLogSchemas.Application,
                ChangeLogSchemas.ComputerUsage,
                ChangeLogSchemas.Document,
            };

        public static ChangeLogSchema[] AllowedSchemas
            => AllSchemas
                .Where(le => le.Type.Name != ChangeLogSchemas.PhoneCalls.Type.Name || PermissionUtility.ReadPhoneStatePermissionGranted())
                .Where(le => le.Type.Name != ChangeLogSchemas.Locations.Type.Name || PermissionUtility.GetCoarseLocationPermissionGranted() || PermissionUtility.GetFineLocationPermissionGranted())
                .Where(le => !le.Type.Name.IsAnyOfIgnoringCase(
                    ChangeLogSchemas.ComputerUsage.Type.Name,
                    ChangeLogSchemas.Document.Type.Name,
                    ChangeLogSchemas.Application.Type.Name))
                .ToArray();

        public QueryableTimelineService(
            GlobalAppSettings appSettings,
            ITimelineService timelineService,
            TimelineProvider timelineProvider,
            IQueryableTimeline[] queryableTimelines,
            QueryableTimelinePropertyProvider timelinePropertyProvider)
        {
            this.appSettings = appSettings;
            this.timelineService = timelineService;
            this.queryableTimelines = queryableTimelines;
            this.timelinePropertyProvider = timelinePropertyProvider;
            this.timelineInitializedSubscription = timelineProvider
                .Observe(AllowedSchemas.Select(lf => lf.Type.Name).ToArray())
                .SafeSubscribe(TimelineProvider_TimelineInitializedAsync);
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            await InvalidateQueryableTimelineCacheAsync(new TimelineInitializedEvent[0], false, cancellationToken).ConfigureAwait(false);

            return StartupServiceStartResult.Success;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            this.timelineInitializedSubscription.Dispose();

            this.updateCancellationTokenSource?.Cancel();

            return Task.FromResult(true);
        }

        public async Task InvalidateQueryableTimelineCacheAsync(
            TimelineInitializedEvent[] events,
            bool update,
            CancellationToken cancellationToken)
        {
            if (this.appSettings.GetSnapshot().GetServer() != null)
            {
                using (await this.updateLock.LockAsync().ConfigureAwait(false))
                {
                    this.updateCancellationTokenSource?.Cancel();
                }

                try
                {
                    using (await this.upgradeLock.LockAsync(cancellationToken).ConfigureAwait(false))
                    {
                        this.timelinesUpdatedSinceLastActivityMap.Clear();

                        var localStoreTimelines = new
                        {
                            TimelineNames = this.appSettings
                                .GetSnapshot()
                                .GetLocalStoreTimelines()
                                ?.Select(lg => lg.SchemaName),
                        };

                        var allSchemas = localStoreTimelines.TimelineNames == null
                                ? AllowedSchemas
                                : AllowedSchemas.Where(le => localStoreTimelines.TimelineNames.Contains(le.Type.Name)).ToArray();

                        var timelines = await this.timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);

                        foreach (var queryableTimeline in this.queryableTimelines)
                        {
                            try
                            {
                                var updatedTimelines = await queryableTimeline.InvalidateAsync(timelines, allSchemas, cancellationToken).ConfigureAwait(false);
                                if (updatedTimelines.Any())
                                {
                                    this.timelinesUpdatedSinceLastActivityMap.Add(queryableTimeline, updatedTimelines);
                                }
                            }
                            catch (Exception exception)
                            {
                                ApplicationLog.WriteError(exception);
                            }
                        }
                    }

                    if (update)
                    {
                        await this.UpdateAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    ApplicationLog.WriteError(e);
                }
            }
        }

        public Task<IDisposable> LockForUpgradeAsync()
        {
            return this.upgradeLock.LockAsync();
        }

        private async void TimelineProvider_TimelineInitializedAsync(TimelineInitializedEvent ld)
        {
            await this.InvalidateQueryableTimelineCacheAsync(new[] { ld }, false, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<QueryableTimelineServiceUpdateResult> UpdateAsync()
        {
            var result = new QueryableTimelineServiceUpdateResult();

            using (await this.updateLock.LockAsync().ConfigureAwait(false))
            {
                using (await this.upgradeLock.LockAsync().ConfigureAwait(false))
                {
                    var updateStartedUtc = DateTimeUtcNow.Invoke();
                    this.updateCancellationTokenSource = new CancellationTokenSource();

                    foreach (var queryableTimelineIdValue in this.timelinesUpdatedSinceLastActivityMap)
                    {
                        var queryableTimeline = queryableTimelineIdValue.Key;
                        IQueryableTimelineUpdateState updateArgument = null;
                        Exception updateException = null;
                        var schemaNames = queryableTimelineIdValue.Value;
                        try
                        {
                            updateArgument = await queryableTimeline.BeforeUpdateAsync(
                                schemaNames,
                                updateStartedUtc,
                                this.updateCancellationTokenSource.Token).ConfigureAwait(false);

                            var lastActivityEndUtcTime = await this.timelinePropertyProvider
                                .EnsureLastActivityEndUtcTimePropertyAsync(updateArgument, this.updateCancellationTokenSource.Token).ConfigureAwait(false);

                            await queryableTimeline.UpdateAsync(updateArgument, lastActivityEndUtcTime, this.updateCancellationTokenSource.Token).ConfigureAwait(false);
                        }
                        catch (Exception exception)
                        {
                            updateException = exception;
                            ApplicationLog.WriteError(updateException);
                        }
                        finally
                        {
                            (updateArgument as IDisposable)?.Dispose();
                            result.Update(schemaNames, updateArgument, updateException);
                        }
                    }

                    this.updateCancellationTokenSource = null;
                }
            }

            return result;
        }
    }
}
