/*
 * Runs the app's synchronization cycle and makes sure requests that arrive while a run is busy are
 * not lost. Requests come from callers through the Schedule methods, from a tag-timeline
 * initialization event and from a screen-on condition change. ExecuteRequestAsync either defers a
 * request while a run is active or merges it with pendingRequest and starts
 * ExecuteSynchronizationAsync. A run pulls local changes, syncs with the server when connectivity
 * conditions hold, optionally refreshes client state and tag combinations, then asks timelines to
 * reload. It always ends by returning to WaitingForRequest, publishing a state change through
 * Observe(), raising an error notification and queueing or running follow-up work for parts that
 * did not complete.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Support.V7.App;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.AsyncHelpers;
using AsyncLock = Oblatix.CyveTor.Shared.AsyncHelpers.AsyncLock;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Notifications.ApplicationNotifications;
using CyveTor.Client.Android.Providers.TimelineSource;
using CyveTor.Client.Android.ServerCommunication.ClientState;
using CyveTor.Client.Android.Synchronization.Events;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
using CyveTor.Client.ErrorCodeHandling;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.Licensing;
using CyveTor.Client.Storage.ServerStatus;
using CyveTor.Client.Synchronization;
using CyveTor.Client.TagCombinations.ServerTagCombinations;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using TimelineInfo = CyveTor.Client.Android.Timelines.ServerTagTimeline.TimelineInfo;

namespace CyveTor.Client.Android.Synchronization {
    public class AndroidSynchronizationScheduler : IDisposable {
        /// <summary>
        /// One notification tag shared by every synchronization notification, so that
        /// ClearNotifications can remove earlier sync warnings at the start and end of each run.
        /// </summary>
        private static readonly string synchronizationNotificationTags = Strings.GetString(19103);

        /// <summary>
        /// Emits SynchronizationStateChanged values to subscribers of Observe(). Runs emit
        /// (reloadTimelines, false, null) when they start and (false, true, exception) when they
        /// finish.
        /// </summary>
        private readonly Subject<SynchronizationStateChanged> stateChangedSubject = new Subject<SynchronizationStateChanged>();
        private readonly GlobalAppSettings appSettings;
        private readonly ServerSynchronizationService serverSynchronizationService;
        private readonly ITimelineService timelineService;
        private readonly NotificationHub notificationHub;
        private readonly QueryableTimelineService queryableTimelineService;
        private readonly LocationSuggestionsService locationSuggestionsService;
        private readonly ConditionManager conditionManager;
        private readonly ServerTagCombinationListSynchronizationService serverTagCombinationListSynchronizationService;
        private readonly ClientStateSynchronizationService clientStateSynchronizationService;
        private readonly TimelineProvider timelineProvider;
        private readonly IObserver<ReloadTimelineRequest<ServerTagActivity>> reloadTagsTimelineRequestObserver;
        private readonly IObserver<ReloadTimelineRequest<LocationHistoryActivity>> reloadLocationsTimelineRequestObserver;
        private readonly IObserver<ReloadTimelineRequest<CallHistoryActivity>> reloadCallsTimelineRequestObserver;
        /// <summary>
        /// Set by OnTimelineInitialized. Stays null until a tag timeline is initialized, so
        /// condition-triggered requests may carry a null timeline key.
        /// </summary>
        private TimelineInfo timelineInfo;
        /// <summary>
        /// Null until the first run finishes, so the first satisfied screen-on condition is never
        /// throttled by SynchronizeIfDueAsync.
        /// </summary>
        private DateTime? lastSynchronizationTime;
        /// <summary>
        /// Accumulates requested operations between runs. ExecuteRequestAsync swaps it for Empty
        /// when it takes the queued work.
        /// </summary>
        private SynchronizationRequest pendingRequest = SynchronizationRequest.Empty;
        private SynchronizationState synchronizationState;
        /// <summary>
        /// Created unsignaled and set by each of the three reload-completed handlers.
        /// </summary>
        private readonly ManualResetEvent reloadCompletedEvent;
        private readonly ServerStatusCache serverStatusCache;
        private readonly ErrorCodeResourceCache errorCodeResourceCache;
        private readonly IDisposable timelineInitializedSubscription;
        private readonly IDisposable reloadTagsCompletedSubscription;
        private readonly IDisposable reloadLocationsCompletedSubscription;
        private readonly IDisposable reloadCallsCompletedSubscription;
        private readonly IDisposable conditionChangedSubscription;
        /// <summary>
        /// Serializes condition-change handling, so two screen-on notifications cannot evaluate the
        /// throttle and start runs at the same time.
        /// </summary>
        private readonly AsyncLock synchronizationLock = new AsyncLock();

        /// <summary>
        /// The setter ignores assignments of the current value, so only real transitions are
        /// logged.
        /// </summary>
        public SynchronizationState SynchronizationState {
            get { return synchronizationState; }
            private set {
                if (synchronizationState == value) return;
                synchronizationState = value;
                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", $"New state: {synchronizationState}");
            }
        }

        /// <summary>
        /// Returns the subject itself, so subscribers only receive changes published after they
        /// subscribe.
        /// </summary>
        public IObservable<SynchronizationStateChanged> Observe() => stateChangedSubject;

        /// <summary>
        /// Stores the services and wires four kinds of inputs: tag-timeline initialization,
        /// condition changes and reload-completed events for tags, locations and calls. The
        /// subscriptions are released in Dispose.
        /// </summary>
        public AndroidSynchronizationScheduler(
            GlobalAppSettings appSettings,
            ServerSynchronizationService serverSynchronizationService,
            ITimelineService timelineService,
            NotificationHub notificationHub,
            TimelineProvider timelineProvider,
            QueryableTimelineService queryableTimelineService,
            LocationSuggestionsService locationSuggestionsService,
            ConditionManager conditionManager,
            ServerTagCombinationListSynchronizationService serverTagCombinationListSynchronizationService,
            ClientStateSynchronizationService clientStateSynchronizationService,
            ServerStatusCache serverStatusCache,
            ErrorCodeResourceCache errorCodeResourceCache,
            IObservable<ReloadCompletedEvent<ServerTagActivity>> reloadTagsCompletedEventObservable,
            IObserver<ReloadTimelineRequest<ServerTagActivity>> reloadTagsTimelineRequestObserver,
            IObservable<ReloadCompletedEvent<LocationHistoryActivity>> reloadLocationsCompletedEventObservable,
            IObserver<ReloadTimelineRequest<LocationHistoryActivity>> reloadLocationsTimelineRequestObserver,
            IObservable<ReloadCompletedEvent<CallHistoryActivity>> reloadCallsCompletedEventObservable,
            IObserver<ReloadTimelineRequest<CallHistoryActivity>> reloadCallsTimelineRequestObserver) {
            this.appSettings = appSettings;
            this.serverTagCombinationListSynchronizationService = serverTagCombinationListSynchronizationService;
            this.clientStateSynchronizationService = clientStateSynchronizationService;
            this.serverStatusCache = serverStatusCache;
            this.errorCodeResourceCache = errorCodeResourceCache;

            this.serverSynchronizationService = serverSynchronizationService;
            this.timelineService = timelineService;
            this.notificationHub = notificationHub;
            this.timelineProvider = timelineProvider;
            this.reloadTagsTimelineRequestObserver = reloadTagsTimelineRequestObserver;
            this.queryableTimelineService = queryableTimelineService;
            this.reloadLocationsTimelineRequestObserver = reloadLocationsTimelineRequestObserver;
            this.locationSuggestionsService = locationSuggestionsService;
            this.reloadCallsTimelineRequestObserver = reloadCallsTimelineRequestObserver;
            this.conditionManager = conditionManager;

            // Starts unsignaled. SignalReloadCompleted sets it when any timeline reports that its
            // reload is done.
            reloadCompletedEvent = new ManualResetEvent(false);

            // Filters on the tag change-log type name, so only initialization of the tag timeline
            // starts the initial synchronization.
            timelineInitializedSubscription = timelineProvider
                .Observe(new[] { ChangeLogSchemas.Tag.Type.Name })
                .SafeSubscribe(OnTimelineInitialized);

            // ObserveOn moves condition handling onto the default scheduler, off the thread that
            // raised the change.
            conditionChangedSubscription = conditionManager.ObserveConditionChanges().ObserveOn(Scheduler.Default).SafeSubscribe(OnConditionChanged);

            reloadTagsCompletedSubscription = reloadTagsCompletedEventObservable.SafeSubscribe(OnTagsReloadCompleted);
            reloadLocationsCompletedSubscription = reloadLocationsCompletedEventObservable.SafeSubscribe(OnLocationsReloadCompleted);
            reloadCallsCompletedSubscription = reloadCallsCompletedEventObservable.SafeSubscribe(OnCallsReloadCompleted);
        }

        /// <summary>
        /// Only queues the operations. No run starts until something else calls
        /// ExecuteRequestAsync, which then picks the queued operations up together with its own
        /// request.
        /// </summary>
        public void Schedule(SynchronizationRequestOperation requestOperation) {
            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Scheduling request " + string.Join(",", EnumHelper.GetFlags(requestOperation)));
            var request = new SynchronizationRequest(requestOperation, PendingOperationArguments.Empty);
            pendingRequest.QueueNewRequest(request);
        }

        /// <summary>
        /// Starts the request without awaiting it, so the caller returns before the run happens.
        /// Unlike the other entry points, the caller supplies the operation arguments.
        /// </summary>
        public void ScheduleAndExecute(SynchronizationRequestOperation requestOperation, IPendingOperationArguments operationArguments, CancellationToken cancellationToken) {
            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Scheduling and executing request " + string.Join(",", EnumHelper.GetFlags(requestOperation)));
            var request = new SynchronizationRequest(requestOperation, operationArguments);
            ExecuteRequestAsync(request, cancellationToken).Forget();
        }

        /// <summary>
        /// Awaitable variant that completes only after the request has been deferred or fully
        /// processed, follow-ups included.
        /// </summary>
        public async Task ScheduleAndExecuteAsync(SynchronizationRequestOperation requestOperation, CancellationToken cancellationToken) {
            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Scheduling and executing request (Async) " + string.Join(",", EnumHelper.GetFlags(requestOperation)));
            var request = new SynchronizationRequest(requestOperation, PendingOperationArguments.Empty);
            await ExecuteRequestAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Records the timeline and starts the first synchronization. When Wifi is not a required
        /// condition it runs InitialSynchronization directly. Otherwise it uses the conditioned
        /// variant.
        /// </summary>
        private void OnTimelineInitialized(TimelineInitializedEvent timelineInitializedEvent) {
            timelineInfo = timelineInitializedEvent.TimelineInfo;
            if (timelineInfo == null) return;

            if (!conditionManager.RequiredConditions.HasFlag(SynchronizationCondition.Wifi)) {
                ScheduleAndExecute(SynchronizationRequestOperation.InitialSynchronization, new PendingOperationArguments(timelineInfo.TimelineKey, null), CancellationToken.None);
                return;
            }

            // When the device is not online, ReloadLocations is added. That flag also makes
            // GetSynchronizeConditionTypes require IsOnline instead of IsConnected for this
            // request.
            var operations = SynchronizationRequestOperation.InitialSynchronizationWithConditions;
            if (!conditionManager.ConditionsSatisfied(SynchronizationCondition.IsOnline)) {
                operations = EnumHelper.Add(operations, SynchronizationRequestOperation.ReloadLocations);
            }
            ScheduleAndExecute(operations, new PendingOperationArguments(timelineInfo.TimelineKey, null), CancellationToken.None);
        }

        /// <summary>
        /// SafeSet is used so that signaling goes through the shared helper rather than calling Set
        /// directly.
        /// </summary>
        private void SignalReloadCompleted() {
            reloadCompletedEvent.SafeSet();
        }

        /// <summary>
        /// Entry point for every executed request. It decides, from the current state, whether to
        /// defer the request or combine it with pendingRequest and run it.
        /// </summary>
        private async Task ExecuteRequestAsync(SynchronizationRequest request, CancellationToken cancellationToken) {
            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", string.Format("State:{0} - Schedule and execute", SynchronizationState));
            switch (SynchronizationState) {
            // A run is already active, so this request must not start a second one concurrently.
            case SynchronizationState.ProcessingRequest:
                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", Strings.GetString(19346));
                // Requests carrying ExecutePendingOperations are not queued here. Only a state
                // change shaped like a run start is published.
                if (request.Operations.HasFlag(SynchronizationRequestOperation.ExecutePendingOperations)) {
                    stateChangedSubject.OnNext(new SynchronizationStateChanged(true, false, null));
                } else {
                    // Other requests are parked and picked up by the follow-up step at the end of
                    // the active run.
                    pendingRequest.QueueNewRequest(request);
                }
                return;
            case SynchronizationState.Unsynchronized:
            case SynchronizationState.WaitingForRequest: {
                // Takes ownership of the queued work and resets the queue to Empty before merging
                // in the new request, so operations queued during the coming run stay separate
                // from those being executed.
                var currentRequest = pendingRequest;
                pendingRequest = SynchronizationRequest.Empty;
                currentRequest.QueueNewRequest(request);
                // Nothing to do, or the caller cancelled. A completed-style state change is
                // published and the combined request is put back into pendingRequest, so the work
                // survives for a later run.
                if (currentRequest.Operations == SynchronizationRequestOperation.Empty || cancellationToken.IsCancellationRequested) {
                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", string.Format("Queueing request {0} Token: {1}", request.Operations.HasFlag(SynchronizationRequestOperation.Empty), cancellationToken.IsCancellationRequested));
                    stateChangedSubject.OnNext(new SynchronizationStateChanged(false, true, null));
                    pendingRequest.QueueNewRequest(currentRequest);
                    return;
                }
                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Processing request");
                // Awaited, so ScheduleAndExecuteAsync callers see the whole run, including any
                // follow-up run started from its finally block.
                await ExecuteSynchronizationAsync(currentRequest, cancellationToken).ConfigureAwait(false);
                return;
            }
            default:
                // Any state value other than the three handled above is treated as invalid.
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs one synchronization pass for the given operations. The flags declared here record
        /// which optional steps succeeded, so the finally block can build a follow-up request for
        /// the rest. The outer finally runs even when a step throws, so the state always returns to
        /// WaitingForRequest.
        /// </summary>
        private async Task ExecuteSynchronizationAsync(SynchronizationRequest request, CancellationToken cancellationToken) {
            var executePendingOperations = false;
            var clientStateSynchronized = false;
            var tagsSynchronized = false;
            var synchronizationRescheduled = false;
            QueryableTimelineServiceUpdateResult updateResult = null;
            Exception exception = null;

            try {
                try {
                    // Set before any awaited work, so concurrent ExecuteRequestAsync calls see the
                    // active run and queue their requests.
                    SynchronizationState = SynchronizationState.ProcessingRequest;

                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Request Progress Started Current Operations: " + string.Join(",", EnumHelper.GetFlags(request.Operations)));
                    // Captured early because the finally block uses it to decide between running
                    // the follow-up now or only queueing it.
                    executePendingOperations = request.Operations.HasFlag(SynchronizationRequestOperation.ExecutePendingOperations);
                    // Removes warnings left by earlier runs before new errors can be reported.
                    notificationHub.ClearNotifications(synchronizationNotificationTags);
                    var reloadTimelines = request.Operations.HasFlag(SynchronizationRequestOperation.ReloadTimelines);
                    // Tells subscribers a run started and whether timelines will reload.
                    stateChangedSubject.OnNext(new SynchronizationStateChanged(reloadTimelines, false, null));

                    // Without RunSynchronization, the run only optionally reloads timelines and
                    // then goes to the finally block.
                    if (request.Operations.HasFlag(SynchronizationRequestOperation.RunSynchronization)) {
                        var hasSynchronizationConditions = CanSynchronize(request);
                        if (hasSynchronizationConditions) {
                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Pull local changes");
                            // Pulls local changes into the queryable timelines. Its per-timeline
                            // errors are used later by GetSynchronizationError.
                            updateResult = await queryableTimelineService.UpdateAsync().ConfigureAwait(false);
                            // New local changes mean another pass is needed. The request is queued
                            // now and the flag also adds RunSynchronization to the follow-up. For
                            // example, a run with ReloadTags that finds changes and updates tags
                            // successfully ends with a follow-up of just RunSynchronization.
                            if (updateResult.HasAnyChanges) {
                                Schedule(SynchronizationRequestOperation.RunSynchronization);
                                synchronizationRescheduled = true;
                            }

                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", Strings.GetString(18608));
                            // Conditions are checked again because pulling local changes is
                            // awaited and connectivity can change in the meantime.
                            hasSynchronizationConditions = CanSynchronize(request);
                            if (hasSynchronizationConditions) {
                                ApplicationLog.WriteInfo(Strings.GetString(18673));
                                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Syncing");
                                // Receives GetSettingsServer as a delegate rather than a value, so
                                // the server setting can be read from the current settings
                                // snapshot when it is needed.
                                await serverSynchronizationService.SynchronizeAsync(GetSettingsServer).ConfigureAwait(false);

                                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", Strings.GetString(18769));
                                // Waits without a time limit. Only the cancellation token can end
                                // this wait early.
                                await serverSynchronizationService.WaitForSynchronizationToCompleteAsync(Timeout.InfiniteTimeSpan, cancellationToken).ConfigureAwait(false);

                                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Performing response");
                                ApplicationLog.WriteInfo(Strings.GetString(18937));

                                // Timeline errors are only logged here. They are turned into a
                                // user notification after the run by GetSynchronizationError.
                                if (updateResult.ErrorsByTimelineKey.Any()) {
                                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "TimelineProvider error occured");
                                }
                                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Response performed");

                                // Client-state refresh failures are caught and swallowed, so they
                                // do not stop the tag update or timeline reload. The finally block
                                // records success for the follow-up decision.
                                if (request.Operations.HasFlag(SynchronizationRequestOperation.ReloadClientState)) {
                                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Force client state update");
                                    Exception clientStateException = null;
                                    try {
                                        try {
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", Strings.GetString(22227));
                                            await clientStateSynchronizationService.SynchronizeAsync().ConfigureAwait(false);
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "force client state update no error");
                                        } catch (Exception ex) {
                                            clientStateException = ex;
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "fiorce client state update errors, ignoring");
                                        }
                                    } finally {
                                        clientStateSynchronized = clientStateException == null;
                                        ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Completed?");
                                    }
                                }

                                // The tag combination list is only refreshed when a server tag
                                // timeline exists. Failures are swallowed the same way and
                                // recorded in tagsSynchronized.
                                if (timelineProvider.ServerTagTimeline != null && request.Operations.HasFlag(SynchronizationRequestOperation.ReloadTags)) {
                                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Force tag update");
                                    Exception tagException = null;
                                    try {
                                        try {
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", Strings.GetString(21581));
                                            await serverTagCombinationListSynchronizationService.SynchronizeAsync().ConfigureAwait(false);
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "force tag update no error");
                                        } catch (Exception ex) {
                                            tagException = ex;
                                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "fiorce tag updateerrors, ignoring");
                                        }
                                    } finally {
                                        tagsSynchronized = tagException == null;
                                        ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Completed?");
                                    }
                                }
                            }
                        }

                        // Reached when either condition check failed. The restriction exception is
                        // stored rather than thrown, so timeline reloads still happen and the
                        // notification can name the missing conditions.
                        if (!hasSynchronizationConditions) {
                            var missingConditions = conditionManager.CheckMissingConditions(conditionManager.GetConditions(GetSynchronizeConditionTypes(request)));
                            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Synchronization conditions not fulfilled, Missing " + string.Join(",", missingConditions));
                            // Missing conditions are computed for the same condition type
                            // CanSynchronize used: IsOnline for ReloadLocations requests,
                            // otherwise IsConnected.
                            exception = new HttpRequestRestrictionException("Synchronization Conditions Unsatisfied Missing Conditions:" + string.Join(",", missingConditions) + " ");
                        }

                        ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Performing force updates");
                    }

                    // Asks each of the three timelines to reload. Completion comes back through
                    // the reload-completed subscriptions.
                    if (reloadTimelines) {
                        ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Reload History Concerned Timelines");
                        reloadTagsTimelineRequestObserver.OnNext(new ReloadTimelineRequest<ServerTagActivity>());
                        reloadLocationsTimelineRequestObserver.OnNext(new ReloadTimelineRequest<LocationHistoryActivity>());
                        reloadCallsTimelineRequestObserver.OnNext(new ReloadTimelineRequest<CallHistoryActivity>());
                    }

                    // Clears sync notifications again after a successful pass, removing any raised
                    // while it ran.
                    notificationHub.ClearNotifications(synchronizationNotificationTags);
                } catch (Exception ex) {
                    // Catches any failure in the run so the finally block can report it. This
                    // replaces a stored condition exception if both happen.
                    exception = ex;
                    ApplicationLog.WriteError(exception);
                }
            } finally {
                ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Post run sync function");
                // Stamped whether or not the run succeeded. SynchronizeIfDueAsync throttles
                // screen-on runs from this time.
                lastSynchronizationTime = Clock.DateTimeUtcNow();
                // Returning to WaitingForRequest lets the follow-up below, and later callers,
                // start a new run.
                SynchronizationState = SynchronizationState.WaitingForRequest;

                stateChangedSubject.OnNext(new SynchronizationStateChanged(false, true, exception));

                // Picks a single error to show, in this priority: the run's own exception, then
                // local timeline errors, then server status errors.
                var aggregatedException = GetSynchronizationError(exception, updateResult);
                if (aggregatedException != null) {
                    NotifyError(aggregatedException);
                }

                // Collects work that must be retried. For example, a ReloadTags |
                // ReloadClientState request whose conditions were unsatisfied leaves both flags
                // false, so the follow-up is ReloadTags | ReloadClientState.
                var followUpOperations = SynchronizationRequestOperation.Empty;
                if (!tagsSynchronized && request.Operations.HasFlag(SynchronizationRequestOperation.ReloadTags)) {
                    followUpOperations = EnumHelper.Add(followUpOperations, SynchronizationRequestOperation.ReloadTags);
                }

                if (!clientStateSynchronized && request.Operations.HasFlag(SynchronizationRequestOperation.ReloadClientState)) {
                    followUpOperations = EnumHelper.Add(followUpOperations, SynchronizationRequestOperation.ReloadClientState);
                }

                if (synchronizationRescheduled) {
                    followUpOperations = EnumHelper.Add(followUpOperations, SynchronizationRequestOperation.RunSynchronization);
                }

                var followUpRequest = new SynchronizationRequest(followUpOperations, PendingOperationArguments.Empty);

                // Runs the follow-up immediately only when this run was not an
                // ExecutePendingOperations run and work is already queued. ExecuteRequestAsync
                // then merges the follow-up with that queued work. Otherwise the follow-up just
                // waits in pendingRequest.
                if (!executePendingOperations && SynchronizationState == SynchronizationState.WaitingForRequest && pendingRequest.Operations != SynchronizationRequestOperation.Empty) {
                    ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Performing timeline update");
                    await ExecuteRequestAsync(followUpRequest, cancellationToken).ConfigureAwait(false);
                } else {
                    pendingRequest.QueueNewRequest(followUpRequest);
                }
            }
        }

        /// <summary>
        /// Async void event handler. The lock ensures condition-triggered checks and runs happen
        /// one at a time.
        /// </summary>
        private async void OnConditionChanged(ConditionChanged conditionChanged) {
            using (await synchronizationLock.LockAsync(CancellationToken.None).ConfigureAwait(false)) {
                await SynchronizeIfDueAsync(conditionChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Starts a condition-satisfied synchronization after the screen turns on, unless a run
        /// finished too recently.
        /// </summary>
        private async Task SynchronizeIfDueAsync(ConditionChanged conditionChanged) {
            // Other condition types, and SynchronizeOnceAfterScreenOn becoming unsatisfied, are
            // ignored.
            if (conditionChanged.Type != ConditionType.SynchronizeOnceAfterScreenOn) return;
            if (!conditionChanged.IsSatisfied) return;

            if (lastSynchronizationTime.HasValue) {
                var now = Clock.DateTimeUtcNow();
                // The minimum gap comes from a resource value in minutes. Runs that finished more
                // recently than that cause this change to be skipped.
                if (now.Subtract(lastSynchronizationTime.Value) < TimeSpan.FromMinutes(ResourceArrays.GetDouble(0))) return;
            }

            // Uses the key of the initialized timeline, or null when no timeline has been
            // initialized yet.
            var request = new SynchronizationRequest(SynchronizationRequestOperation.ConditionSatisfiedSynchronization, new PendingOperationArguments(timelineInfo?.TimelineKey, null));
            await ExecuteRequestAsync(request, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Requests that reload locations need full online status. All others only need a
        /// connection.
        /// </summary>
        private ConditionType GetSynchronizeConditionTypes(SynchronizationRequest request) => request.Operations.HasFlag(SynchronizationRequestOperation.ReloadLocations) ? ConditionType.IsOnline : ConditionType.IsConnected;

        private bool CanSynchronize(SynchronizationRequest request) {
            return conditionManager.ConditionsSatisfied(GetSynchronizeConditionTypes(request));
        }

        /// <summary>
        /// Disposes the subscriptions first so no handler can run and signal the event after the
        /// event itself is disposed.
        /// </summary>
        public void Dispose() {
            ApplicationLog.WriteNamedDebug("AndroidSynchronizationScheduler", "Disposing scheduler");
            timelineInitializedSubscription.Dispose();
            reloadTagsCompletedSubscription.Dispose();
            reloadLocationsCompletedSubscription.Dispose();
            reloadCallsCompletedSubscription.Dispose();
            conditionChangedSubscription.Dispose();
            reloadCompletedEvent.Dispose();
        }

        /// <summary>
        /// Returns the first non-null of three sources, or null when there is nothing to report, in
        /// which case no notification is raised.
        /// </summary>
        private Exception GetSynchronizationError(Exception exception, QueryableTimelineServiceUpdateResult synchronizationResult) {
            return exception.Unwrap(false) ?? GetTimelineError() ?? GetServerStatusError();

            // Null when UpdateAsync never completed, for example when conditions failed first or
            // RunSynchronization was not requested.
            Exception GetTimelineError() {
                if (synchronizationResult == null) return null;
                // OrderBy on a bool sorts false first, so non-retryable errors win, and among
                // those, errors that are not UserFriendlyException win. For example, given a
                // retryable friendly error and a non-retryable plain one, the plain one is
                // returned.
                return synchronizationResult.ErrorsByTimelineKey.Values
                    .Select(error => error.Unwrap(false))
                    .OrderBy(error => error.IsRetryable())
                    .ThenBy(error => error is UserFriendlyException)
                    .FirstOrDefault();
            }

            // Uses the same ordering over the server status messages whose change type is Error.
            Exception GetServerStatusError() {
                return serverStatusCache.LastStatusMessages.Values
                    .Where(status => status.ChangeType == SynchronizationStatusChangeType.Error)
                    .Select(status => status.Exception)
                    .Select(error => error.Unwrap(false))
                    .OrderBy(error => error.IsRetryable())
                    .ThenBy(error => error is UserFriendlyException)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// All three reload handlers ignore the event payload and only set the shared
        /// reload-completed signal.
        /// </summary>
        private void OnTagsReloadCompleted(ReloadCompletedEvent<ServerTagActivity> reloadCompletedEvent) {
            SignalReloadCompleted();
        }

        private void OnLocationsReloadCompleted(ReloadCompletedEvent<LocationHistoryActivity> reloadCompletedEvent) {
            SignalReloadCompleted();
        }

        private void OnCallsReloadCompleted(ReloadCompletedEvent<CallHistoryActivity> reloadCompletedEvent) {
            SignalReloadCompleted();
        }

        /// <summary>
        /// Reads a fresh settings snapshot on each call, so the server used reflects the latest
        /// settings.
        /// </summary>
        private SettingsServer GetSettingsServer() {
            return appSettings.GetSnapshot().GetServer();
        }

        /// <summary>
        /// Prefers a help-resource notification for errors that carry an error code. When that path
        /// returns false, a generic snack is shown instead.
        /// </summary>
        private bool NotifyError(Exception exception) {
            if (InformException()) {
                return true;
            }

            return SynchronizationException();

            // Returns false when there is no error code, the lookup throws, or no resource is
            // found, so the generic fallback still informs the user.
            bool InformException() {
                var exceptionInfo = ExceptionInfo.Create(exception);
                if (exceptionInfo.ErrorCodeInfo?.ErrorCode == null) return false;
                var errorCodeFilter = ErrorCodeFilter.CreateFromErrorCodeAndClientInfo(exceptionInfo.ErrorCodeInfo, SystemInfo.Current, License.Current?.LicenseType);
                ErrorCodeResource errorCodeResource = null;
                try {
                    // Lookup failures are logged and treated as no resource, not rethrown out of
                    // the finally block of a run.
                    errorCodeResource = errorCodeResourceCache.GetHelp(errorCodeFilter, Strings.GetString(19100));
                } catch (Exception ex) {
                    ApplicationLog.WriteError(ex);
                }

                if (errorCodeResource == null) return false;
                // Adds a Get help action only when the resource has a help URL. The action opens
                // it through a view intent.
                notificationHub.PublishNotification(NotificationMessage.CreateSnack(synchronizationNotificationTags, errorCodeResource.Message, NotificationPriority.Medium, NotificationDuration.Long, NotificationType.Warning, NotificationMessage.DismissOnAny, errorCodeResource.HelpUrl != null ? new NotificationMessageAction("Get help", activity => {
                    var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(errorCodeResource.HelpUrl));
                    activity.StartActivityForResult(intent, 0);
                }) : null));

                return true;
            }

            // Shows the exception's own message only for UserFriendlyException. Any other
            // exception gets fixed generic text.
            bool SynchronizationException() {
                var text = exception is UserFriendlyException ? exception.Message : "An error occurred during synchronization.";
                notificationHub.PublishNotification(NotificationMessage.CreateSnack(synchronizationNotificationTags, text, NotificationPriority.Medium, NotificationDuration.Long, NotificationType.Warning, NotificationMessage.DismissOnAny, null));
                return true;
            }
        }
    }
}
