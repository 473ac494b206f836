namespace Shared.Storage.Databases.Sql.Timelines
{
    using Oblatix.CyveTor.Shared.AppSettings;

    using Shared.Storage.Sqlite;

    public class SqliteTimelineDatabaseProvider : ISqlTimelineDatabaseProvider
    {
        private readonly ISqliteConnectionStringFactory _connectionStringFactory;

        public SqliteTimelineDatabaseProvider(ISqliteConnectionStringFactory connectionStringFactory)
        {
            _connectionStringFactory = connectionStringFactory;
        }

        public SqlConnectionInfo GetConnectionInfo(IGlobalAppSettingsSnapshot snapshot) => snapshot.GetSqliteConnectionString(_connectionStringFactory, "Store/Timelines.mtb", DatabaseTypes.Other);

        public string CreateTablesSql => @"
CREATE TABLE IF NOT EXISTS Timelines (TimelineKey TEXT NOT NULL PRIMARY KEY, PublishKey TEXT NOT NULL, SchemaName TEXT NOT NULL, EnvironmentId TEXT,
    IsSynchronized INTEGER NOT NULL, EntityIdBase INTEGER NOT NULL, EntityId INTEGER NOT NULL, Version INTEGER NOT NULL, Properties TEXT NOT NULL, LastMasterChangeSequence INTEGER);
CREATE TABLE IF NOT EXISTS Changes (Id INTEGER PRIMARY KEY AUTOINCREMENT, TimelineKey TEXT NOT NULL, ChangeId TEXT NOT NULL, EntityType INTEGER NOT NULL,
    EntityId INTEGER NOT NULL, NewValues TEXT NOT NULL, IsPrivate INTEGER NOT NULL);
CREATE INDEX IF NOT EXISTS IX_Changes_TimelineKey ON Changes (TimelineKey, Id);";
    }
}
