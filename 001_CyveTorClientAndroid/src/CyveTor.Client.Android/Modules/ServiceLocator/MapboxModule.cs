/*
 * Registers the Mapbox API wrapper and its token provider with the Autofac container, so both can
 * be resolved.
 */
using Autofac;

using CyveTor.Client.Android.Providers.Plugins;
using CyveTor.Client.Android.Providers.Maps.MapboxMap;

class MapboxModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<MapboxApi>();
        builder.RegisterType<MapboxTokenProvider>();
    }
}
