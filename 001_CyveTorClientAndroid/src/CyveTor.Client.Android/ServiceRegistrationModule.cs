using Autofac;

class ServiceRegistrationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<LocationEventRecorder>().SingleInstance();
        builder.RegisterType<ServerTagTimelineSync>().SingleInstance();
        builder.RegisterType<LocationUpdatesTracker>().SingleInstance();
        builder.RegisterType<ActivityUpdatesTracker>().SingleInstance();
        builder.RegisterType<SyncOperationRunner>().SingleInstance();
    }
}
