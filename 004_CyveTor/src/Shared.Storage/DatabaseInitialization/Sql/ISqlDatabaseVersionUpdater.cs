namespace Shared.Storage.DatabaseInitialization.Sql
{
    using System;

    public interface ISqlDatabaseVersionUpdater
    {
        Version Version { get; }

        string SqlScript { get; }
    }
}
