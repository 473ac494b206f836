/*
 * Persists location suggestions as a single document of type "location_suggestion" in a
 * DocumentDatabase, and the constructor registers that type. GetAsync returns the stored document,
 * or null if there is none. SaveAsync reads first, then creates a document or updates the existing
 * one.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions
{
	public class LocationSuggestionsDatabase
	{
		private readonly DocumentDatabase documentDatabase;

		public LocationSuggestionsDatabase(DocumentDatabase documentDatabase)
		{
			this.documentDatabase = documentDatabase;
			this.documentDatabase.Configure<LocationSuggestionDocument>(
				DocumentConfiguration.Create<LocationSuggestionDocument>()
					.SetDocumentType("location_suggestion")
					.DisableSequence());
		}

		public async Task<LocationSuggestionDocument> GetAsync(CancellationToken cancellationToken)
		{
			// SingleOrDefault returns null when no document is stored and throws when there is
			// more than one.
			return (await this.documentDatabase.GetAsync<LocationSuggestionDocument>(DocumentQuery.All, cancellationToken)
				.ConfigureAwait(false)).SingleOrDefault();
		}

		public async Task SaveAsync(LocationSuggestionDocument fileDocument, CancellationToken cancellationToken)
		{
			var document = (await this.documentDatabase.GetAsync<LocationSuggestionDocument>(DocumentQuery.All, cancellationToken)
				.ConfigureAwait(false)).SingleOrDefault();

			// The passed document replaces the stored one in full, and nothing read here is merged
			// into it.
			if (document == null)
			{
				await this.documentDatabase.CreateAsync(fileDocument, cancellationToken).ConfigureAwait(false);
			}
			else
			{
				await this.documentDatabase.UpdateAsync(fileDocument, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
