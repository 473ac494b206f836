namespace Shared.Storage.DocumentDb
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    using Oblatix.CyveTor.Shared.AppSettings;
    using Oblatix.CyveTor.Shared.Json;

    using Shared.Storage.Databases;
    using Shared.Storage.Databases.Sql;
    using Shared.Storage.Sqlite;

    /// <summary>
    /// Documents kept as JSON in SQLite, by document type, in the order they were created.
    /// </summary>
    public class DocumentDatabase
    {
        private readonly ISqlDatabase _database;
        private readonly ConcurrentDictionary<Type, DocumentConfiguration> _configurations = new ConcurrentDictionary<Type, DocumentConfiguration>();
        private bool _tableCreated;

        public DocumentDatabase(IGlobalAppSettingsSnapshot snapshot, SqliteSqlDatabaseProvider databaseProvider, ISqliteConnectionStringFactory connectionStringFactory)
        {
            _database = databaseProvider.GetDatabase(snapshot.GetSqliteConnectionString(connectionStringFactory, "Store/Documents.mtb", DatabaseTypes.Other));
        }

        public void Configure<T>(DocumentConfiguration<T> configuration) => _configurations[typeof(T)] = configuration;

        public async Task<IEnumerable<T>> GetAsync<T>(DocumentQuery query, CancellationToken cancellationToken)
        {
            using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
            {
                return connection.EnumerateValues("SELECT Json FROM Documents WHERE Type = @type ORDER BY Id", DbQueryParameter.Create("type", Configuration<T>().DocumentType))
                    .Select(r => JsonConvert.DeserializeObject<T>(r[0].AsString(), JsonSettings.Default))
                    .ToArray();
            }
        }

        public async Task CreateAsync<T>(T document, CancellationToken cancellationToken)
        {
            if (!Configuration<T>().HasSequence)
            {
                await DeleteAsync<T>(DocumentQuery.All, cancellationToken).ConfigureAwait(false);
            }

            await ExecuteAsync<T>("INSERT INTO Documents (Type, Json) VALUES (@type, @json)", document, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Replaces the latest document of the type.</summary>
        public Task UpdateAsync<T>(T document, CancellationToken cancellationToken)
        {
            return ExecuteAsync<T>("UPDATE Documents SET Json = @json WHERE Id = (SELECT MAX(Id) FROM Documents WHERE Type = @type)", document, cancellationToken);
        }

        public Task DeleteAsync<T>(DocumentQuery query, CancellationToken cancellationToken)
        {
            return ExecuteAsync<T>("DELETE FROM Documents WHERE Type = @type", default(T), cancellationToken);
        }

        private async Task ExecuteAsync<T>(string sql, T document, CancellationToken cancellationToken)
        {
            using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
            {
                await connection.ExecuteNonQueryAsync(sql, new[]
                {
                    DbQueryParameter.Create("type", Configuration<T>().DocumentType),
                    DbQueryParameter.Create("json", JsonConvert.SerializeObject(document, JsonSettings.Default))
                }, cancellationToken).ConfigureAwait(false);
            }
        }

        private DocumentConfiguration Configuration<T>()
        {
            return _configurations.TryGetValue(typeof(T), out var configuration) ? configuration : throw new InvalidOperationException("Document type " + typeof(T).Name + " is not configured.");
        }

        private async Task<ISqlConnection> OpenAsync(CancellationToken cancellationToken)
        {
            var connection = await _database.OpenConnectionAsync(cancellationToken).ConfigureAwait(false);
            if (!_tableCreated)
            {
                await connection.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS Documents (Id INTEGER PRIMARY KEY AUTOINCREMENT, Type TEXT NOT NULL, Json TEXT NOT NULL)", null, cancellationToken).ConfigureAwait(false);
                _tableCreated = true;
            }

            return connection;
        }
    }
}
