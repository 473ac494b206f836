/*
 * Base for binders that convert source objects to location DTOs and stored text back to objects;
 * ContentType, the lookup key for reads, is T's simple name.
 */
namespace CyveTor.Client.Common.EventDatabase.Locations.Types
{
    public abstract class LocationEventTypeBinder<T> : ILocationEventTypeBinder, IEventTypeBinder<ILocationEventDatabaseEntry, object>
    {
        public abstract string SourceType { get; }
        public string ContentType => typeof(T).Name;

        public abstract ILocationEventDatabaseEntry CreateDto(object obj);
        public abstract object DeserializeDto(string content);
    }
}
