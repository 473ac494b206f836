namespace Shared.Storage.Sqlite
{
    using System.IO;

    using Autofac;

    using Oblatix.CyveTor.Shared.AppSettings;

    using Shared.Storage.Databases;
    using Shared.Storage.Databases.Sql.Timelines;

    public static class SqliteStorageExtensions
    {
        /// <summary>
        /// The connection to a database file under the app's data folder; the relative path may use either slash.
        /// </summary>
        public static SqlConnectionInfo GetSqliteConnectionString(this IGlobalAppSettingsSnapshot snapshot, ISqliteConnectionStringFactory connectionStringFactory, string databaseRelativePath, DatabaseTypes databaseType)
        {
            var filePath = Path.Combine(snapshot.DataDir(), databaseRelativePath.Replace('\\', Path.DirectorySeparatorChar));
            return new SqlConnectionInfo(connectionStringFactory.CreateConnectionString(filePath), filePath);
        }

        public static ContainerBuilder RegisterSqliteStorage(this ContainerBuilder builder)
        {
            builder.RegisterType<SqliteConnectionStringFactory>().As<ISqliteConnectionStringFactory>().SingleInstance();
            builder.RegisterType<SqliteSqlDatabaseProvider>().AsSelf().As<ISqlDatabaseProvider>().SingleInstance();
            builder.RegisterType<SqliteTimelineDatabaseProvider>().As<ISqlTimelineDatabaseProvider>().SingleInstance();
            return builder;
        }
    }
}
