using System;
using System.Threading;
using System.Threading.Tasks;

using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.StartupServices;

using CyveTor.Client.Android.Timelines.ServerTagTimeline;

using Shared.Storage.Timelines;

internal class ServerTagTimelineStartupService : IStartupService
{
    private readonly ITimelineService _timelineService;
    private readonly CyveTor.Client.Android.Timelines.ServerTagTimeline.TimelineProvider _timelineProvider;

    private readonly IObserver<TimelineCreatedEvent> _timelineCreatedEventObserver;
    private readonly IObserver<TimelineDeletedEvent> _timelineDeletedEventObserver;

    private readonly IDisposable _observableTimelineSavedEventSubscription;

    public ServerTagTimelineStartupService(ITimelineService timelineService,
                            CyveTor.Client.Android.Timelines.ServerTagTimeline.TimelineProvider timelineProvider,
                            IObservable<TimelineSavedEvent> observableTimelineSavedEvent,
                            IObserver<TimelineCreatedEvent> timelineCreatedEventObserver,
                            IObserver<TimelineDeletedEvent> timelineDeletedEventObserver)
    {
        _timelineService = timelineService;
        _timelineProvider = timelineProvider;

        _timelineCreatedEventObserver = timelineCreatedEventObserver;
        _timelineDeletedEventObserver = timelineDeletedEventObserver;

        _observableTimelineSavedEventSubscription = observableTimelineSavedEvent
                                                    .SafeSubscribe(OnTimelineSavedEvent);
    }

    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        await InitializeTimelinesAsync().ConfigureAwait(false);

        return StartupServiceStartResult.Success;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _observableTimelineSavedEventSubscription.Dispose();

        return Task.FromResult(true);
    }

    private async Task InitializeTimelinesAsync()
    {
        var timelines = await _timelineService.GetTimelinesAsync(CancellationToken.None)
                                              .ConfigureAwait(false);

        foreach (var timelineInDatabase in timelines)
        {
            _timelineProvider.Initialize(new TimelineInfo(timelineInDatabase.Schema,
                                                          timelineInDatabase.TimelineKey,
                                                          timelineInDatabase.PublishKey));
        }
    }

    private void OnTimelineSavedEvent(TimelineSavedEvent timelineSavedEvent)
    {
        var timeline = timelineSavedEvent.TimelineBeforeSave ?? timelineSavedEvent.TimelineAfterSave;
        var timelineAfterSaveExists = timelineSavedEvent.TimelineAfterSave != null;
        var timelineBeforeSaveExists = timelineSavedEvent.TimelineBeforeSave != null;

        if (!timelineBeforeSaveExists && timelineAfterSaveExists)
        {
            var timelineInfo = new TimelineInfo(timeline.Schema,
                                                timeline.TimelineKey,
                                                timeline.PublishKey);

            _timelineProvider.Initialize(timelineInfo);

            _timelineCreatedEventObserver.OnNext(new TimelineCreatedEvent(timelineInfo));
        }
        else if (timelineBeforeSaveExists && !timelineAfterSaveExists)
        {
            var timelineInfo = new TimelineInfo(timeline.Schema,
                                                timeline.TimelineKey,
                                                timeline.PublishKey);

            _timelineDeletedEventObserver.OnNext(new TimelineDeletedEvent(timelineInfo));
        }

    }
}
