using Oblatix.CyveTor.Shared.AppSettings;
using Shared.Storage.Databases;
using Shared.Storage.DocumentDb.Sql;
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
";
            return sql;
        }

        public string GetEventsSql(bool orderAscending)
        {
            var sql =
                @"
"
                + (orderAscending ? "" : "");

            return sql;
        }

        public string DeleteEventsSql()
        {
            var sql =
                @"
";
            return sql;
        }
    }
}
