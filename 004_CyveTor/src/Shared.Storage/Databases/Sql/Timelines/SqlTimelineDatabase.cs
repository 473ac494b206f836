namespace Shared.Storage.Databases.Sql.Timelines
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    using Oblatix.CyveTor.Shared.AppSettings;

    using Shared.Storage.Sqlite;
    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;
    using Shared.Storage.Timelines.ChangeLogs.Schema;

    public class SqlTimelineDatabase : ITimelineDatabase
    {
        private const int EntityIdRange = 1000000;

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private readonly ISqlDatabase _database;
        private readonly string _createTablesSql;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private bool _tablesCreated;

        public SqlTimelineDatabase(IGlobalAppSettingsSnapshot snapshot, SqliteSqlDatabaseProvider databaseProvider, ISqlTimelineDatabaseProvider timelineDatabaseProvider)
        {
            _database = databaseProvider.GetDatabase(timelineDatabaseProvider.GetConnectionInfo(snapshot));
            _createTablesSql = timelineDatabaseProvider.CreateTablesSql;
        }

        private async Task<ISqlConnection> OpenAsync(CancellationToken cancellationToken)
        {
            var connection = await _database.OpenConnectionAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (!_tablesCreated)
                {
                    await connection.ExecuteNonQueryAsync(_createTablesSql, null, cancellationToken).ConfigureAwait(false);
                    _tablesCreated = true;
                }
            }
            catch
            {
                connection.Dispose();
                throw;
            }

            return connection;
        }

        public async Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken)
        {
            using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
            {
                var keys = connection.EnumerateValues("SELECT TimelineKey FROM Timelines ORDER BY rowid").Select(r => r[0].AsString()).ToArray();
                return keys.Select(k => Read(connection, k)).ToArray();
            }
        }

        public async Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken)
        {
            using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
            {
                return Read(connection, timelineKey);
            }
        }

        public Task<Timeline> CreateTimelineAsync(CreateTimeline createTimeline, CancellationToken cancellationToken)
        {
            var entityIdBase = (int)((uint)StableHash(createTimeline.HomeEnvironment.EnvironmentId) % 2000) * EntityIdRange;
            return WriteAsync(createTimeline.TimelineKey, cancellationToken, connection => connection.ExecuteNonQueryAsync(
                "INSERT INTO Timelines (TimelineKey, PublishKey, SchemaName, EnvironmentId, IsSynchronized, EntityIdBase, EntityId, Version, Properties, LastMasterChangeSequence) " +
                "VALUES (@key, @publishKey, @schema, @environmentId, @isSynchronized, @base, @base, 1, '{}', @lastMasterChangeSequence)",
                new[]
                {
                    DbQueryParameter.Create("key", createTimeline.TimelineKey),
                    DbQueryParameter.Create("publishKey", createTimeline.PublishKey),
                    DbQueryParameter.Create("schema", createTimeline.Schema.Type.Name),
                    DbQueryParameter.Create("environmentId", createTimeline.HomeEnvironment.EnvironmentId),
                    DbQueryParameter.Create("isSynchronized", createTimeline.IsSynchronized),
                    DbQueryParameter.Create("base", entityIdBase),
                    DbQueryParameter.Create("lastMasterChangeSequence", createTimeline.LastMasterChangeSequence)
                },
                cancellationToken));
        }

        public async Task DeleteTimelineAsync(string timelineKey, CancellationToken cancellationToken)
        {
            await WriteAsync(timelineKey, cancellationToken, async connection =>
            {
                var key = new[] { DbQueryParameter.Create("key", timelineKey) };
                await connection.ExecuteNonQueryAsync("DELETE FROM Changes WHERE TimelineKey = @key", key, cancellationToken).ConfigureAwait(false);
                await connection.ExecuteNonQueryAsync("DELETE FROM Timelines WHERE TimelineKey = @key", key, cancellationToken).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        public Task<Timeline> AddChangesAsync(string timelineKey, Change[] changes, bool isPrivate, IReadOnlyDictionary<string, string> propertyUpdates, CancellationToken cancellationToken)
        {
            return WriteAsync(timelineKey, cancellationToken, async connection =>
            {
                foreach (var change in changes)
                {
                    await connection.ExecuteNonQueryAsync(
                        "INSERT INTO Changes (TimelineKey, ChangeId, EntityType, EntityId, NewValues, IsPrivate) VALUES (@key, @changeId, @entityType, @entityId, @values, @isPrivate)",
                        new[]
                        {
                            DbQueryParameter.Create("key", timelineKey),
                            DbQueryParameter.Create("changeId", change.ChangeId.ToString()),
                            DbQueryParameter.Create("entityType", (int)change.EntityType),
                            DbQueryParameter.Create("entityId", change.EntityId),
                            DbQueryParameter.Create("values", JsonConvert.SerializeObject(change.NewValues.Values)),
                            DbQueryParameter.Create("isPrivate", isPrivate)
                        },
                        cancellationToken).ConfigureAwait(false);
                }

                // The timeline gives out entity ids from its environment's range only, so that environments never give out the same id.
                await connection.ExecuteNonQueryAsync(
                    "UPDATE Timelines SET EntityId = MAX(EntityId, COALESCE((SELECT MAX(EntityId) FROM Changes WHERE TimelineKey = @key AND EntityId >= Timelines.EntityIdBase AND EntityId < Timelines.EntityIdBase + @range), 0)) WHERE TimelineKey = @key",
                    new[] { DbQueryParameter.Create("key", timelineKey), DbQueryParameter.Create("range", EntityIdRange) },
                    cancellationToken).ConfigureAwait(false);
                await UpdatePropertiesAsync(connection, timelineKey, propertyUpdates, cancellationToken).ConfigureAwait(false);
            });
        }

        public Task<Timeline> SetPropertiesAsync(string timelineKey, IReadOnlyDictionary<string, string> propertyUpdates, CancellationToken cancellationToken)
        {
            return WriteAsync(timelineKey, cancellationToken, connection => UpdatePropertiesAsync(connection, timelineKey, propertyUpdates, cancellationToken));
        }

        public async Task<Change[]> GetChangesAsync(string timelineKey, bool privateOnly, CancellationToken cancellationToken)
        {
            using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
            {
                return connection.EnumerateValues(
                        "SELECT ChangeId, EntityType, EntityId, NewValues FROM Changes WHERE TimelineKey = @key AND (@privateOnly = 0 OR IsPrivate = 1) ORDER BY Id",
                        DbQueryParameter.Create("key", timelineKey),
                        DbQueryParameter.Create("privateOnly", privateOnly))
                    .Select(r => Change.CreateNew(
                        RandomSequence.Parse(r[0].AsString()),
                        (EntityTypes)r[1].AsLong(),
                        (int)r[2].AsLong(),
                        new EntityValues(JsonConvert.DeserializeObject<Dictionary<string, object>>(r[3].AsString(), JsonSettings))))
                    .ToArray();
            }
        }

        public Task<Timeline> CommitChangesAsync(string timelineKey, IReadOnlyList<KeyValuePair<RandomSequence, RandomSequence>> privateToPublicIds, long? lastMasterChangeSequence, CancellationToken cancellationToken)
        {
            return WriteAsync(timelineKey, cancellationToken, async connection =>
            {
                foreach (var ids in privateToPublicIds)
                {
                    await connection.ExecuteNonQueryAsync(
                        "UPDATE Changes SET ChangeId = @publicId, IsPrivate = 0 WHERE TimelineKey = @key AND ChangeId = @privateId AND IsPrivate = 1",
                        new[] { DbQueryParameter.Create("key", timelineKey), DbQueryParameter.Create("privateId", ids.Key.ToString()), DbQueryParameter.Create("publicId", ids.Value.ToString()) },
                        cancellationToken).ConfigureAwait(false);
                }

                if (lastMasterChangeSequence.HasValue)
                {
                    await connection.ExecuteNonQueryAsync(
                        "UPDATE Timelines SET LastMasterChangeSequence = @sequence WHERE TimelineKey = @key",
                        new[] { DbQueryParameter.Create("key", timelineKey), DbQueryParameter.Create("sequence", lastMasterChangeSequence.Value) },
                        cancellationToken).ConfigureAwait(false);
                }
            });
        }

        private async Task UpdatePropertiesAsync(ISqlConnection connection, string timelineKey, IReadOnlyDictionary<string, string> propertyUpdates, CancellationToken cancellationToken)
        {
            if (propertyUpdates == null || propertyUpdates.Count == 0)
            {
                return;
            }

            var properties = ReadProperties(connection, timelineKey);
            foreach (var update in propertyUpdates)
            {
                if (update.Value == null)
                {
                    properties.Remove(update.Key);
                }
                else
                {
                    properties[update.Key] = update.Value;
                }
            }

            await connection.ExecuteNonQueryAsync(
                "UPDATE Timelines SET Properties = @properties WHERE TimelineKey = @key",
                new[] { DbQueryParameter.Create("key", timelineKey), DbQueryParameter.Create("properties", JsonConvert.SerializeObject(properties)) },
                cancellationToken).ConfigureAwait(false);
        }

        private async Task<Timeline> WriteAsync(string timelineKey, CancellationToken cancellationToken, System.Func<ISqlConnection, Task> write)
        {
            await _writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                using (var connection = await OpenAsync(cancellationToken).ConfigureAwait(false))
                {
                    await write(connection).ConfigureAwait(false);
                    await connection.ExecuteNonQueryAsync("UPDATE Timelines SET Version = Version + 1 WHERE TimelineKey = @key", new[] { DbQueryParameter.Create("key", timelineKey) }, cancellationToken).ConfigureAwait(false);
                    return Read(connection, timelineKey);
                }
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private static Dictionary<string, string> ReadProperties(ISqlConnection connection, string timelineKey)
        {
            var json = connection.EnumerateValues("SELECT Properties FROM Timelines WHERE TimelineKey = @key", DbQueryParameter.Create("key", timelineKey)).Select(r => r[0].AsString()).Single();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json, JsonSettings);
        }

        private static Timeline Read(ISqlConnection connection, string timelineKey)
        {
            var key = DbQueryParameter.Create("key", timelineKey);
            var row = connection.EnumerateValues(
                    "SELECT PublishKey, SchemaName, EnvironmentId, IsSynchronized, EntityId, Version, Properties, LastMasterChangeSequence, " +
                    "(SELECT ChangeId FROM Changes WHERE TimelineKey = @key ORDER BY Id DESC LIMIT 1), " +
                    "(SELECT ChangeId FROM Changes WHERE TimelineKey = @key AND IsPrivate = 0 ORDER BY Id DESC LIMIT 1) " +
                    "FROM Timelines WHERE TimelineKey = @key", key)
                .SingleOrDefault();
            if (row == null)
            {
                return null;
            }

            var properties = JsonConvert.DeserializeObject<Dictionary<string, string>>(row[6].AsString(), JsonSettings)
                .ToDictionary(p => p.Key, p => new TimelineProperty(p.Value));
            return new Timeline(
                timelineKey,
                row[0].AsString(),
                ChangeLogSchemas.FromName(row[1].AsString()),
                row[2].AsString(),
                row[3].AsLong() != 0,
                (int)row[4].AsLong(),
                row[5].AsLong(),
                properties,
                row[8].AsString() == null ? null : RandomSequence.Parse(row[8].AsString()),
                row[9].AsString() == null ? null : RandomSequence.Parse(row[9].AsString()),
                row[7].AsNullableLong());
        }

        private static int StableHash(string value)
        {
            var hash = 17;
            foreach (var character in value ?? string.Empty)
            {
                hash = unchecked(hash * 31 + character);
            }

            return hash;
        }
    }
}
