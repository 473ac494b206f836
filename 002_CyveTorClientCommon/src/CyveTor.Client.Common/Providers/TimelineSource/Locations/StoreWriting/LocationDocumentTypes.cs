/*
 * String constants naming the place and movement document types, both built from one shared
 * prefix.
 */
namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting
{
	public class LocationDocumentTypes
	{
		private const string DocumentTypePrefix = "CyveTor/";

		public const string Place = DocumentTypePrefix + "Place";
		public const string Movement = DocumentTypePrefix + "Movement";
	}
}
