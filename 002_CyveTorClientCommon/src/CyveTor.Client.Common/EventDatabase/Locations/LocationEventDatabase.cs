/*
 * Stores location events in an IEventDatabase and reads them back, using binders that turn source
 * objects into DTOs and stored text back into objects. A write picks the binder whose SourceType
 * equals the entry's runtime type name, builds a DTO and stores it under the DTO's type name and
 * timestamp. A read fetches a time range in ascending order and resolves each row's binder by that
 * stored name, which is the key of the binder dictionary.
 */
using CyveTor.Client.Common.EventDatabase.Locations.Types;
using CyveTor.Client.Common.EventDatabase.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Oblatix.CyveTor.Shared.Helpers;

namespace CyveTor.Client.Common.EventDatabase.Locations
{
    public class LocationEventDatabase
    {
        private readonly IEventDatabase sqliteEventDatabase;
        /// <summary>
        /// Keyed by ContentType; filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<string, ILocationEventTypeBinder> eventTypeBinders = new Dictionary<string, ILocationEventTypeBinder>();

        public LocationEventDatabase(IEventDatabase sqliteEventDatabase, ILocationEventTypeBinder[] locationEventTypeBinders)
        {
            this.sqliteEventDatabase = sqliteEventDatabase;

            for (var i = 0; i < locationEventTypeBinders.Length; i++)
            {
                var typeBinder = locationEventTypeBinders[i];
                // Dictionary.Add throws if two binders share a ContentType.
                this.eventTypeBinders.Add(typeBinder.ContentType, typeBinder);
            }
        }

        public async Task WriteEventAsync(object databaseEntry, CancellationToken cancellationToken)
        {
            // Matches on the simple type name only, scanning binders in dictionary order and
            // taking the first match.
            var typeBinder = this.eventTypeBinders.Values.FirstOrDefault(p => p.SourceType == databaseEntry.GetType().Name);
            if (typeBinder == null)
            {
                throw new NotSupportedException();
            }

            var dto = typeBinder.CreateDto(databaseEntry);
            await this.sqliteEventDatabase.AddEventAsync(dto.UtcTimestamp, dto.GetType().Name, dto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<object[]> GetEventsAsync(DateTime fromUtcTimestamp, DateTime toUtcTimestamp, CancellationToken cancellationToken)
        {
            var events = await this.sqliteEventDatabase.GetEventsAsync(fromUtcTimestamp, toUtcTimestamp, orderAscending: true, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // A row whose type name has no binder makes the whole call throw.
            return events.Select(p => this.DeserializeDtoEntry(p)).ToArray();
        }

        private object DeserializeDtoEntry(Tuple<string, string> value)
        {
            var (type, content) = value;
            var typeBinder = this.eventTypeBinders.GetValueOrDefault(type);
            if (typeBinder == null)
            {
                throw new NotSupportedException();
            }
            return typeBinder.DeserializeDto(content);
        }
    }
}
