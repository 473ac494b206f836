/*
 * Registers LocationEventDatabase with Autofac so every resolve within the container shares one
 * instance.
 */
using Autofac;

namespace CyveTor.Client.Common.EventDatabase.Locations
{
    public class LocationsDatabaseModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LocationEventDatabase>().SingleInstance();
        }
    }
}
