/*
 * Converts a T2 into a T1 with CreateDto, and reads a T2 back from a string.
 */
namespace CyveTor.Client.Common.EventDatabase.Locations.Types
{
    public interface IEventTypeBinder<T1, T2>
    {
        T1 CreateDto(T2 obj);
        T2 DeserializeDto(string content);
    }
}
