namespace Shared.Storage.DatabaseInitialization.Sql
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Autofac;

    using Shared.Storage.Databases;
    using Shared.Storage.Databases.Sql;

    /// <summary>
    /// Brings a database up to date: a new database gets its create script, then each versioned script that
    /// it has not had yet runs once, in version order.
    /// </summary>
    public class SqlDatabaseUpdater
    {
        private readonly Func<SqlConnectionInfo> _connectionInfo;
        private readonly string _createScript;
        private readonly ISqlDatabaseVersionUpdater[] _updaters;
        private readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);
        private bool _updated;

        public SqlDatabaseUpdater(Func<SqlConnectionInfo> connectionInfo, string createScript, ISqlDatabaseVersionUpdater[] updaters)
        {
            _connectionInfo = connectionInfo;
            _createScript = createScript;
            _updaters = updaters.OrderBy(u => u.Version).ToArray();
        }

        public SqlConnectionInfo ConnectionInfo => _connectionInfo();

        public async Task EnsureUpdatedAsync(ISqlConnection connection, CancellationToken cancellationToken)
        {
            if (_updated)
            {
                return;
            }

            await _updateLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_updated)
                {
                    return;
                }

                var isNew = !connection.EnumerateValues("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'SchemaVersions'").Any();
                if (isNew)
                {
                    await connection.ExecuteNonQueryAsync(_createScript + ";CREATE TABLE SchemaVersions (Version TEXT NOT NULL PRIMARY KEY);", null, cancellationToken).ConfigureAwait(false);
                }

                var applied = connection.EnumerateValues("SELECT Version FROM SchemaVersions").Select(r => r[0].AsString()).ToArray();
                foreach (var updater in _updaters.Where(u => !applied.Contains(u.Version.ToString())))
                {
                    await connection.ExecuteNonQueryAsync(updater.SqlScript + ";INSERT INTO SchemaVersions (Version) VALUES (@version);", new[] { DbQueryParameter.Create("version", updater.Version.ToString()) }, cancellationToken).ConfigureAwait(false);
                }

                _updated = true;
            }
            finally
            {
                _updateLock.Release();
            }
        }
    }
}
