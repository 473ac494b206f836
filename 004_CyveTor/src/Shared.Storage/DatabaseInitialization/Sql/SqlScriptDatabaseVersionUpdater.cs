namespace Shared.Storage.DatabaseInitialization.Sql
{
    using System;

    public class SqlScriptDatabaseVersionUpdater : ISqlDatabaseVersionUpdater
    {
        public SqlScriptDatabaseVersionUpdater(Version version, string sqlScript)
        {
            Version = version;
            SqlScript = sqlScript;
        }

        public Version Version { get; }

        public string SqlScript { get; }
    }
}
