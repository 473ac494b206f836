using Autofac;
using CyveTor.Client.Android.Providers.Plugins.Calls;
using CyveTor.Client.Android.Providers.TimelineSource.Calls;
using CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines;
using CyveTor.Client.Android.Providers.TimelineSource.Locations;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls.LegacyUpgrade;
using CyveTor.Client.Common.EventDatabase.Locations.Types;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Tracker.EventTracking;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;

internal class TimelineSourceModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<QueryablePhoneCallsPluginTimelineSource>().SingleInstance();

        builder.RegisterType<QueryablePhoneCallsTimelineInvalidator>().SingleInstance();
        builder.RegisterType<QueryablePhoneCallsTimeline>().As<IQueryableTimeline>().SingleInstance();
        builder.RegisterType<LegacyCallTimelineUpgrader>().SingleInstance();

        builder.RegisterType<QueryableLocalStoreTimelineSource>().SingleInstance();
        builder.RegisterType<QueryableLocalStoreTimelineInvalidator>().SingleInstance();
        builder.RegisterType<QueryableLocalStoreTimelineWriter>().SingleInstance();
        builder.RegisterType<QueryableLocalStoreTimeline>().AsSelf().As<IQueryableTimeline>().SingleInstance();
        builder.RegisterType<QueryableLocalStoreTimelinePublisher>().AsSelf().As<IEventPublisher>().SingleInstance();

        builder.RegisterType<SystemEventTrackingService>().SingleInstance();

        builder.RegisterType<QueryableLocationTimelineSource>().SingleInstance();
        builder.RegisterType<QueryableLocationTimelineInvalidator>().SingleInstance();
        builder.RegisterType<QueryableLocationTimeline>().As<IQueryableTimeline>().SingleInstance();

        builder.RegisterType<ActivityDetectionEventBinder>().As<ILocationEventTypeBinder>().SingleInstance();
        builder.RegisterType<PositionDetectionEventBinder>().As<ILocationEventTypeBinder>().SingleInstance();
        builder.RegisterType<PositionDetectionUnavailableEventBinder>().As<ILocationEventTypeBinder>().SingleInstance();
        builder.RegisterType<TrackingStartedEventBinder>().As<ILocationEventTypeBinder>().SingleInstance();
    }
}
