/*
 * Supplies the SQLite connection info and SQL text for the event store read and written by
 * SqliteEventDatabase. The connection info is built once in the constructor from app settings and
 * the relative path "Store\\Event.mtb".
 */
using Oblatix.CyveTor.Shared.AppSettings;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite;

namespace CyveTor.Client.Common.EventDatabase.Sqlite
{
    public class SqliteEventStorageDatabaseProvider
    {
        private readonly SqlConnectionInfo connectionInfo;

        public SqlConnectionInfo ConnectionInfo => this.connectionInfo;

        public SqliteEventStorageDatabaseProvider(
            IGlobalAppSettingsSnapshot appSettingsSnapshot,
            ISqliteConnectionStringFactory connectionStringFactory)
        {
            this.connectionInfo = appSettingsSnapshot.GetSqliteConnectionString(
                connectionStringFactory,
                databaseRelativePath: "Store\\Event.mtb",
                DatabaseTypes.Other);
        }

        public string CreateEventSql()
        {
            return @"
INSERT INTO Events (UtcTimestamp, Name, Content) VALUES (@utcTimestamp, @name, @content)";
        }

        public string GetEventsSql(bool orderAscending)
        {
            // Id breaks ties in the same direction as UtcTimestamp, so events with equal
            // timestamps come back in a stable order, reversed when descending.
            return
                @"
SELECT Name, Content FROM Events WHERE UtcTimestamp >= @fromUtcTimestamp AND UtcTimestamp <= @toUtcTimestamp ORDER BY UtcTimestamp"
                + (orderAscending ? " ASC, Id ASC" : " DESC, Id DESC");
        }

        public string DeleteEventsSql()
        {
            // Only the upper bound is applied, and it is inclusive; there is no lower bound or
            // Name filter.
            return
                @"
DELETE FROM Events WHERE UtcTimestamp <= @toUtcTimestamp";
        }
    }
}
