namespace Shared.Storage.DatabaseInitialization.Sql
{
    using System;

    using Autofac;

    using Oblatix.CyveTor.Shared;

    using Shared.Storage.Databases;

    public static class DatabaseUpdaterRegistrationExtensions
    {
        /// <summary>
        /// Registers the updater of a database: its create script (an embedded resource) and its versioned scripts.
        /// </summary>
        public static void RegisterDatabaseUpdater(this ContainerBuilder builder, Func<IComponentContext, SqlConnectionInfo> connectionInfo, string createScriptResourceName, ISqlDatabaseVersionUpdater[] updaters)
        {
            builder.Register(context =>
                {
                    var componentContext = context.Resolve<IComponentContext>();
                    return new SqlDatabaseUpdater(() => connectionInfo(componentContext), ResourceHelper.GetStringResource(createScriptResourceName), updaters);
                })
                .SingleInstance();
        }
    }
}
