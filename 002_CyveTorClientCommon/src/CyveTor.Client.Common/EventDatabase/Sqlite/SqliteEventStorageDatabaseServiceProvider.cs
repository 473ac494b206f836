/*
 * Registers the SQLite-backed location event storage with Autofac: the storage provider, a
 * timeline database and the IEventDatabase that LocationEventDatabase uses, each as a single
 * instance, plus a schema updater.
 */
using Autofac;
using Autofac.Core;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;

using Shared.Storage.DocumentDb;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.DatabaseInitialization.Sql;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Common.EventDatabase.Sqlite
{
    [DatabaseServiceProvider("SQLite", "LocationEvent")]
    public class SqliteEventStorageDatabaseServiceProvider : IDatabaseServiceProvider
    {
        #region IDatabaseServiceProvider
        public void RegisterServices(ContainerBuilder builder)
        {
            builder.RegisterSqliteStorage();

            builder.RegisterType<SqliteEventStorageDatabaseProvider>().SingleInstance();
            // These lambdas run at first resolve, so SqliteSqlDatabaseProvider and
            // ISqlTimelineDatabaseProvider must be registered in the container by then.
            builder.Register(context => new SqlTimelineDatabase(context.Resolve<IGlobalAppSettingsSnapshot>(), context.Resolve<SqliteSqlDatabaseProvider>(), context.Resolve<ISqlTimelineDatabaseProvider>())).As<ITimelineDatabase>().SingleInstance();
            builder.Register(context => new SqliteEventDatabase(context.Resolve<SqliteSqlDatabaseProvider>(), context.Resolve<SqliteEventStorageDatabaseProvider>())).As<IEventDatabase>().SingleInstance();

            // Connection info comes from the shared storage provider at resolve time, while the
            // updater script text is read from an embedded resource as soon as RegisterServices
            // runs.
            builder.RegisterDatabaseUpdater(
                context => context.Resolve<SqliteEventStorageDatabaseProvider>().ConnectionInfo,
                "CyveTor.Client.Common.EventDatabase.Sqlite.Sqlite.sql",
                new ISqlDatabaseVersionUpdater[]
                {
                    new SqlScriptDatabaseVersionUpdater(new System.Version(1, 0, 0, 0), ResourceHelper.GetStringResource("CyveTor.Client.Common.EventDatabase.Sqlite.Updaters.U_2_2_0_2.sql"))
                });
        }
        #endregion
    }
}
