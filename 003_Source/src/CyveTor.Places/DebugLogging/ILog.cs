/*
 * Declares two string-returning log methods, each taking a useUtcTime flag.
 */
namespace CyveTor.Places.DebugLogging
{
	public interface ILog
	{
		string Log(bool useUtcTime);
		string LogShort(bool useUtcTime);
	}

}
