namespace Shared.Storage
{
    using Autofac;

    using Shared.Storage.DocumentDb;
    using Shared.Storage.Locations;
    using Shared.Storage.Reporting;
    using Shared.Storage.Reporting.ActivityReport;
    using Shared.Storage.Tagging;
    using Shared.Storage.TimelineEntities;
    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.Caching;
    using Shared.Storage.Timelines.Locking;

    /// <summary>
    /// The storage services over the databases that the database service providers register.
    /// </summary>
    public class StorageModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LocalTimelineService>().As<ITimelineService>().SingleInstance();
            builder.RegisterType<TimelineLockService>().SingleInstance();
            builder.RegisterType<TimelineCache>().As<ITimelineCache>().SingleInstance();
            builder.RegisterType<ActivityReportGenerator>().SingleInstance();
            builder.RegisterType<ReportService>().SingleInstance();
            builder.RegisterType<EntityReportDatabase>().SingleInstance();
            builder.RegisterType<ActivityReportDatabase>().As<IActivityReportDatabase>().SingleInstance();
            builder.RegisterType<GroupReader>().SingleInstance();
            builder.RegisterType<TagService>().SingleInstance();
            builder.RegisterType<LocationService>().SingleInstance();
            builder.RegisterType<DocumentDatabase>().SingleInstance();
        }
    }
}
