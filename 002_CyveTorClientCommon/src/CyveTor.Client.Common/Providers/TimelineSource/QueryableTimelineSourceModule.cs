/*
 * Autofac module that registers the location change factory, change generator and activity
 * factory, the location and generic writers, and the generic invalidator. Each is a single
 * instance shared by every component resolved from the container.
 */
using Autofac;
using Autofac.Builder;
using CyveTor.Client.Common.Providers.TimelineSource.Locations;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting;
using CyveTor.Client.Common.Providers.TimelineSource.Generic;

namespace CyveTor.Client.Common.Providers.TimelineSource
{
    public class QueryableTimelineSourceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Types are registered by concrete class only, so they are resolved by that class and
            // not by any interface.
            builder.RegisterType<LocationChangeFactory>().SingleInstance();
            builder.RegisterType<LocationChangeGenerator>().SingleInstance();
            builder.RegisterType<LocationTimelineActivityFactory>().SingleInstance();
            builder.RegisterType<QueryableLocationTimelineWriter>().SingleInstance();
            builder.RegisterType<QueryableGenericTimelineInvalidator>().SingleInstance();
            builder.RegisterType<QueryableGenericTimelineWriter>().SingleInstance();
        }
    }
}
