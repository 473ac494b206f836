using Autofac;

namespace CyveTor.Client.Common.Providers.Poi
{
    /// <summary>
    /// Registers the icon cache service with its download factory and database as single instances,
    /// so every consumer shares one in-memory cache and database.
    /// </summary>
    public class PoiIconProviderModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<PoiIconCacheService>().SingleInstance();
            builder.RegisterType<IconHttpClientFactory>().SingleInstance();
            builder.RegisterType<PoiIconCacheDatabase>().SingleInstance();
        }
    }
}
