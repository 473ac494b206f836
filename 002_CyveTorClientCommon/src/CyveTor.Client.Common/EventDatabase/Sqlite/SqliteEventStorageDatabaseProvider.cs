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
            var sql = @"
INSERT INTO Events (UtcTimestamp, Name, Content) VALUES (@utcTimestamp, @name, @content)";
            return sql;
        }

        public string GetEventsSql(bool orderAscending)
        {
            var sql =
                @"
SELECT Name, Content FROM Events WHERE UtcTimestamp >= @fromUtcTimestamp AND UtcTimestamp <= @toUtcTimestamp ORDER BY UtcTimestamp"
                + (orderAscending ? " ASC, Id ASC" : " DESC, Id DESC");

            return sql;
        }

        public string DeleteEventsSql()
        {
            var sql =
                @"
DELETE FROM Events WHERE UtcTimestamp <= @toUtcTimestamp";
            return sql;
        }
    }
}
