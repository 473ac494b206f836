/*
 * Represents one stretch of a timeline with an activity, a time range and the position fixes along
 * it. Points can be appended or prepended through the internal methods. The With methods return a
 * new path that changes one part and shares the rest.
 */
using System;
using System.Linq;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class TimelinePath : ITimelinePart, ILog
	{
		PositionDetectionEvent[] points;
		DateTime start;
		DateTime end;
		ActivityType activityType;

		public PositionDetectionEvent[] Points { get { return this.points; } private set { this.points = value; } }
		public DateTime Start { get { return this.start; } private set { this.start = value; } }
		public DateTime End { get { return this.end; } private set { this.end = value; } }
		public ActivityType ActivityType { get { return this.activityType; } private set { this.activityType = value; } }

		public TimeSpan Duration
		{
			get { return End - Start; }
		}

		public TimelinePath(ActivityType activityType, DateTime start, DateTime end, PositionDetectionEvent[] points)
		{
			this.ActivityType = activityType;
			this.Start = start;
			this.End = end;
			this.Points = points;
		}

		public string Log(bool useUtcTime)
		{
			return "start = " + (useUtcTime ? Start.FormatLogDateTimeString() : Start.ToLocalTime().FormatLogDateTimeString()) +
			       " | end = " + (useUtcTime ? End.FormatLogDateTimeString() : End.ToLocalTime().FormatLogDateTimeString()) +
			       " | activity = " + this.ActivityType; 
		}
		
		public string LogShort(bool useUtcTime)
		{
			return Log(useUtcTime);
		}

		/// <summary>
		/// Builds a new array on each call, so a caller or another path still holding the old array
		/// does not see the added point. Each call also costs a full copy.
		/// </summary>
		internal void AddPoint(PositionDetectionEvent detectionEvent)
		{
			var list = this.Points.ToList();
			list.Add(detectionEvent);
			this.Points = list.ToArray();
		}

		internal void InsertPoint(PositionDetectionEvent detectionEvent)
		{
			var list = this.Points.ToList();
			// Index 0 places the fix before all existing points.
			list.Insert(0, detectionEvent);
			this.Points = list.ToArray();
		}

		public ITimelinePart WithEndTime(DateTime end)
		{
			// The new path shares this path's Points array. AddPoint and InsertPoint replace the
			// array rather than altering it, so later additions to either path do not reach the
			// other.
			return new TimelinePath(this.ActivityType, Start, end, Points);
		}

		public ITimelinePart WithPoints(PositionDetectionEvent[] points)
		{
			return new TimelinePath(this.ActivityType, Start, End, points);
		}

		public ITimelinePart WithStartTime(DateTime start)
		{
			return new TimelinePath(this.ActivityType, start, End, Points);
		}
	}
}
