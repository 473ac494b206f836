namespace Shared.Storage.Databases
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Autofac;

    using Oblatix.CyveTor.Shared.AppSettings;

    public static class DatabaseServiceProviderHelper
    {
        /// <summary>
        /// Finds the [DatabaseServiceProvider] classes for the database in the assemblies and lets the one of the
        /// provider named in the settings ("database.{name}.provider"), else of the default provider, else the only
        /// one, register its services.
        /// </summary>
        public static void RegisterAssemblyServices(ContainerBuilder builder, Assembly[] assemblies, IGlobalAppSettingsSnapshot snapshot, string databaseName, DatabaseTypes databaseType, string defaultProviderName)
        {
            var providers = assemblies
                .SelectMany(GetLoadableTypes)
                .Select(type => new { Type = type, Attribute = type.GetCustomAttribute<DatabaseServiceProviderAttribute>() })
                .Where(p => p.Attribute != null && p.Attribute.DatabaseName == databaseName && typeof(IDatabaseServiceProvider).IsAssignableFrom(p.Type))
                .ToArray();

            var providerName = snapshot.Get<string>("database." + databaseName + ".provider") ?? defaultProviderName;
            var provider = providerName == null && providers.Length == 1
                ? providers[0]
                : providers.SingleOrDefault(p => string.Equals(p.Attribute.ProviderName, providerName, StringComparison.OrdinalIgnoreCase))
                  ?? throw new InvalidOperationException($"No {providerName ?? "single"} provider for the {databaseName} database ({databaseType}).");

            ((IDatabaseServiceProvider)Activator.CreateInstance(provider.Type)).RegisterServices(builder);
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
