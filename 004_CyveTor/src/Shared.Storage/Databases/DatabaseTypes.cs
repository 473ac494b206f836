namespace Shared.Storage.Databases
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Autofac;

    using Oblatix.CyveTor.Shared.AppSettings;

    public enum DatabaseTypes
    {
        Other
    }

    /// <summary>
    /// Where a database is: its file and the connection string to it.
    /// </summary>
    public class SqlConnectionInfo
    {
        public SqlConnectionInfo(string connectionString, string filePath)
        {
            ConnectionString = connectionString;
            FilePath = filePath;
        }

        public string ConnectionString { get; }

        public string FilePath { get; }
    }

    /// <summary>
    /// Registers the services of one database provider, such as the SQLite one.
    /// </summary>
    public interface IDatabaseServiceProvider
    {
        void RegisterServices(ContainerBuilder builder);
    }

    /// <summary>
    /// Marks a database service provider: the provider (such as "SQLite") and the database it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DatabaseServiceProviderAttribute : Attribute
    {
        public DatabaseServiceProviderAttribute(string providerName, string databaseName)
        {
            ProviderName = providerName;
            DatabaseName = databaseName;
        }

        public string ProviderName { get; }

        public string DatabaseName { get; }
    }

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

    public interface ISqlDatabaseProvider
    {
        Sql.ISqlDatabase GetDatabase(SqlConnectionInfo connectionInfo);
    }
}
