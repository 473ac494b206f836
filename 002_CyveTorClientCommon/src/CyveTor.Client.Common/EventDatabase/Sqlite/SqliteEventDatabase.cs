/*
 * Stores and reads timestamped, named events in a SQLite-backed Events table. Each public method
 * opens its own connection from the database resolved once in the constructor. It then runs SQL
 * text supplied by SqliteEventStorageDatabaseProvider and disposes the connection before
 * returning. Event content is written as JSON and read back as the raw JSON string, without
 * deserializing it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Json;
using Newtonsoft.Json;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;

namespace CyveTor.Client.Common.EventDatabase.Sqlite
{
    public class SqliteEventDatabase : IEventDatabase
    {
        private readonly ISqlDatabase sqlDatabase;
        private readonly ISqlDatabaseProvider databaseProvider;
        private readonly SqliteEventStorageDatabaseProvider sqliteEventStorageDatabaseProvider;

        public SqliteEventDatabase(
            ISqlDatabaseProvider databaseProvider,
            SqliteEventStorageDatabaseProvider sqliteEventStorageDatabaseProvider)
        {
            // The database handle is resolved once from the provider's connection info, and
            // connections are opened separately for each call.
            sqlDatabase = databaseProvider.GetDatabase(sqliteEventStorageDatabaseProvider.ConnectionInfo);
            this.sqliteEventStorageDatabaseProvider = sqliteEventStorageDatabaseProvider;
            this.databaseProvider = databaseProvider;
        }

        public async Task AddEventAsync(DateTime utcTimestamp, string name, object content, CancellationToken cancellationToken)
        {
            using (var connection = await this.sqlDatabase.OpenConnectionAsync(cancellationToken).ConfigureAwait(false))
            {
                // Parameter names come from nameof, so "utcTimestamp", "name" and "content" must
                // keep matching the @ placeholders in CreateEventSql. Renaming a method parameter
                // breaks the binding.
                await connection.ExecuteNonQueryAsync(
                    this.sqliteEventStorageDatabaseProvider.CreateEventSql(),
                    new[]
                    {
                        DbQueryParameter.Create(nameof(utcTimestamp), utcTimestamp),
                        DbQueryParameter.Create(nameof(name), name),
                        DbQueryParameter.Create(nameof(content), JsonConvert.SerializeObject(content, JsonSettings.Default))
                    },
                    cancellationToken).ConfigureAwait(false);
            }
        }
        
        public async Task<Tuple<string, string>[]> GetEventsAsync(
            DateTime fromUtcTimestamp,
            DateTime toUtcTimestamp,
            bool orderAscending,
            CancellationToken cancellationToken)
        {
            using (var connection = await this.sqlDatabase.OpenConnectionAsync(cancellationToken).ConfigureAwait(false))
            {
                var sql = this.sqliteEventStorageDatabaseProvider.GetEventsSql(orderAscending);
                // Column 0 is Name and column 1 is Content, following the SELECT order. Both
                // bounds are inclusive, so a range of 10:00 to 11:00 includes events stamped
                // exactly 10:00 or 11:00.
                var rows = connection.EnumerateValues(
                                                      sql,
                                                      DbQueryParameter.Create(nameof(fromUtcTimestamp), fromUtcTimestamp),
                                                      DbQueryParameter.Create(nameof(toUtcTimestamp), toUtcTimestamp));

                // ToArray runs inside the using block, so every row is read while the connection
                // is still open. No matching rows yields an empty array.
                return rows
                             .Select(x => new Tuple<string, string>(x[0].AsString(), x[1].AsString())).ToArray();
            }
        }

        public async Task DeleteEventsAsync(string context, DateTime toUtcTimestamp, CancellationToken cancellationToken)
        {
            using (var connection = await this.sqlDatabase.OpenConnectionAsync(cancellationToken).ConfigureAwait(false))
            {
                // Removes every event stamped at or before toUtcTimestamp, whatever its name.
                await connection.ExecuteNonQueryAsync(
                    this.sqliteEventStorageDatabaseProvider.DeleteEventsSql(),
                    new[]
                    {
                        DbQueryParameter.Create(nameof(toUtcTimestamp), toUtcTimestamp)
                    },
                    cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
