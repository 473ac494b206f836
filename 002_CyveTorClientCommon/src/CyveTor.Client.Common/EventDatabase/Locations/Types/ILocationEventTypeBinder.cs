/*
 * Binds plain objects to location entries, adding string content and source type identifiers.
 */
namespace CyveTor.Client.Common.EventDatabase.Locations.Types
{
    public interface ILocationEventTypeBinder : IEventTypeBinder<ILocationEventDatabaseEntry, object>
    {
        string ContentType { get; }
        string SourceType { get; }
    }
}
