namespace Shared.Storage.Sqlite
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Autofac;

    using Microsoft.Data.Sqlite;

    using Shared.Storage.Databases;
    using Shared.Storage.Databases.Sql;

    /// <summary>
    /// SQLite databases on Microsoft.Data.Sqlite; a database is brought up to date by its updaters the first time it is opened.
    /// </summary>
    public class SqliteSqlDatabaseProvider : ISqlDatabaseProvider
    {
        private readonly IEnumerable<DatabaseInitialization.Sql.SqlDatabaseUpdater> _updaters;

        public SqliteSqlDatabaseProvider(IEnumerable<DatabaseInitialization.Sql.SqlDatabaseUpdater> updaters)
        {
            _updaters = updaters;
        }

        public ISqlDatabase GetDatabase(SqlConnectionInfo connectionInfo)
        {
            return new SqliteDatabase(connectionInfo, _updaters.Where(u => u.ConnectionInfo.FilePath == connectionInfo.FilePath).ToArray());
        }

        private class SqliteDatabase : ISqlDatabase
        {
            private readonly SqlConnectionInfo _connectionInfo;
            private readonly DatabaseInitialization.Sql.SqlDatabaseUpdater[] _updaters;

            public SqliteDatabase(SqlConnectionInfo connectionInfo, DatabaseInitialization.Sql.SqlDatabaseUpdater[] updaters)
            {
                _connectionInfo = connectionInfo;
                _updaters = updaters;
            }

            public async Task<ISqlConnection> OpenConnectionAsync(CancellationToken cancellationToken)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_connectionInfo.FilePath));
                var connection = new SqliteConnection(_connectionInfo.ConnectionString);
                var sqlConnection = new SqliteSqlConnection(connection);
                try
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                    foreach (var updater in _updaters)
                    {
                        await updater.EnsureUpdatedAsync(sqlConnection, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch
                {
                    sqlConnection.Dispose();
                    throw;
                }

                return sqlConnection;
            }
        }

        private class SqliteSqlConnection : ISqlConnection
        {
            private readonly SqliteConnection _connection;

            public SqliteSqlConnection(SqliteConnection connection)
            {
                _connection = connection;
            }

            public async Task ExecuteNonQueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
            {
                using (var command = CreateCommand(sql, parameters))
                {
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
            }

            public IEnumerable<DbRow> EnumerateValues(string sql, params DbQueryParameter[] parameters)
            {
                using (var command = CreateCommand(sql, parameters))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        yield return new DbRow(values);
                    }
                }
            }

            private SqliteCommand CreateCommand(string sql, DbQueryParameter[] parameters)
            {
                var command = _connection.CreateCommand();
                command.CommandText = sql;
                foreach (var parameter in parameters ?? new DbQueryParameter[0])
                {
                    command.Parameters.AddWithValue("@" + parameter.Name, parameter.Value);
                }

                return command;
            }

            public void Dispose() => _connection.Dispose();
        }
    }
}
