using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Autofac;
using CyveTor.Client.Android.HttpRequestSending;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using CyveTor.Client.HttpRequestSending;
using Shared.Storage.Reporting.ActivityReport.ActivityReader;

namespace CyveTor.Client.Android
{
    /// <summary>
    /// Autofac module holding the Android client's registrations; every type here is a single
    /// instance per container.
    /// </summary>
    public class ClientModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Requests for IHttpRequestRestrictionHandler get the Android handler, one instance
            // shared by all consumers.
            builder.RegisterType<AndroidHttpRequestRestrictionHandler>().As<IHttpRequestRestrictionHandler>().SingleInstance();
            builder.RegisterType<LocationSuggestionsDatabase>().SingleInstance();
            builder.RegisterType<StopwatchDatabase>().SingleInstance();
            builder.RegisterType<StopwatchState>().SingleInstance();
            // AsSelf plus the interface means resolving LocationsRepository directly or as
            // IActivityEntityRepository<LocationHistoryActivity> gives the same shared instance;
            // the server tag and calls repositories below follow the same rule.
            builder.RegisterType<LocationsRepository>().AsSelf().As<IActivityEntityRepository<LocationHistoryActivity>>().SingleInstance();
            builder.RegisterType<ServerTagRepository>().AsSelf().As<IActivityEntityRepository<ServerTagActivity>>().SingleInstance();
            builder.RegisterType<CallsRepository>().AsSelf().As<IActivityEntityRepository<CallHistoryActivity>>().SingleInstance();
            builder.RegisterType<LocationSuggestionsService>().SingleInstance();
            builder.RegisterType<RemoteTimelineConfigurator>().As<IRemoteTimelineConfigurator>().SingleInstance();
            builder.RegisterType<Timelines.ServerTagTimeline.TimelineProvider>().SingleInstance();
            builder.RegisterType<TimelineSynchronizationScheduler>().SingleInstance();
            builder.RegisterType<ConditionManager>().SingleInstance();
            builder.RegisterType<AndroidSynchronizationScheduler>().SingleInstance();
            builder.RegisterType<StopwatchController>().SingleInstance();
            builder.RegisterType<LocationsTimelineConfigurator>().SingleInstance();
            builder.RegisterType<LocalStoreTimelineConfigurator>().SingleInstance();
            builder.RegisterType<PhoneCallsTimelineConfigurator>().SingleInstance();
            // ActivityReader can be resolved only through IActivityReader, since it has no AsSelf
            // registration.
            builder.RegisterType<ActivityReader>().As<IActivityReader>().SingleInstance();
        }
    }
}
