/*
 * Keeps a single running stopwatch in the shared document database as a StopwatchDocument, stored
 * under the document type name "StopwatchContext". Saving deletes every stored document of that
 * type before writing the new one. Reading maps the one stored document back to a
 * StopwatchInstance, or returns null when nothing is stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchDatabase
    {
        readonly DocumentDatabase documentDatabase;

        public StopwatchDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            // Configuration runs in the constructor, before any method below works with the
            // StopwatchDocument type.
            this.documentDatabase.Configure <StopwatchDocument>(DocumentConfiguration.Create<StopwatchDocument>()
                .SetDocumentType(nameof(StopwatchContext)));
        }

        public async Task SaveContextAsync(StopwatchInstance datebaseFile, System.Threading.CancellationToken cancellationToken)
        {
            // Clearing first keeps at most one stored context; otherwise GetCurrentContextAsync
            // would find two documents.
            await ClearContextAsync(cancellationToken);
            await documentDatabase.CreateAsync(StopwatchInstance.CreateDto(datebaseFile), cancellationToken).ConfigureAwait(false);
        }

        public async Task ClearContextAsync(System.Threading.CancellationToken cancellationToken)
        {
            await documentDatabase.DeleteAsync<StopwatchDocument>(DocumentQuery.All, cancellationToken).ConfigureAwait(false);
        }

        public async Task<StopwatchInstance> GetCurrentContextAsync(System.Threading.CancellationToken cancellationToken)
        {
            var documents = await documentDatabase.GetAsync<StopwatchDocument>(DocumentQuery.All, cancellationToken).ConfigureAwait(false);
            // SingleOrDefault yields null for zero documents and throws InvalidOperationException
            // for more than one.
            var document = documents.SingleOrDefault();
            return document != null ? StopwatchInstance.CreateFromDto(document) : null;
        }
    }
}
