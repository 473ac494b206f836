/*
 * Extends ILog with start, end, duration and PositionDetectionEvent points, plus With methods that
 * return an ITimelinePart built from a given value.
 */
namespace CyveTor.Places.Models
{
	using System;
	using CyveTor.Places.DebugLogging;

	public interface ITimelinePart : ILog
	{
		DateTime Start { get; }
		DateTime End { get; }
		TimeSpan Duration { get; }
		PositionDetectionEvent[] Points { get; }
		ITimelinePart WithEndTime(DateTime end);
		ITimelinePart WithStartTime(DateTime start);
		ITimelinePart WithPoints(PositionDetectionEvent[] points);
	}
}
