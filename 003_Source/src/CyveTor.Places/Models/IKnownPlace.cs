/*
 * Exposes a string Key and a test of whether a GeoPoint is contained.
 */
namespace CyveTor.Places.Models
{
	public interface IKnownPlace {
		string Key { get; }
		
		bool Contains(GeoPoint centerPoint);
	}
}
