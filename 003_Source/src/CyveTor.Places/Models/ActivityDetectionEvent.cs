/*
 * Turns a timestamped list of activity-name and confidence pairs into a detection event, keeping
 * the raw pairs beside a parsed form and rendering it as a log line.
 */
using System;
using System.Linq;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class ActivityDetectionEvent : ILocationEvent, ILog
	{
		readonly DateTime utcTimestamp;
		readonly ProbableActivity[] probableActivities;
		readonly Tuple<string, int>[] originalProbableActivities;

		public DateTime UtcTimestamp
		{
			get { return this.utcTimestamp; }
		}
		
		public ProbableActivity[] ProbableActivities
		{
			get { return this.probableActivities; }
		}
		
		public Tuple<string, int>[] OriginalProbableActivities
		{
			get { return this.originalProbableActivities; }
		}
		
		/// <summary>
		/// Entries named "Unknown" are dropped, and every other name must match an ActivityType
		/// member exactly, because Enum.Parse throws otherwise. The raw array is stored as given,
		/// so OriginalProbableActivities still holds the Unknown entries.
		/// </summary>
		public ActivityDetectionEvent(DateTime timestamp, Tuple<string, int>[] probableActivities)
		{
			originalProbableActivities = probableActivities;
			this.utcTimestamp = timestamp;
			this.probableActivities = probableActivities
				.Where(pa => pa.Item1 != "Unknown")
				.Select(pa => new ProbableActivity { ActivityType = (ActivityType) Enum.Parse(typeof(ActivityType), pa.Item1), Value = pa.Item2 })
				.ToArray();
		}

		/// <summary>
		/// Lists only the parsed activities, in input order, as Name=Value pairs joined by commas.
		/// </summary>
		public string Log(bool useUtcTime)
		{
			var activities = ProbableActivities.Select(a => a.ActivityType.ToString() + "=" + a.Value);
			return $"Detected: {(useUtcTime ? UtcTimestamp.FormatLogDateTimeString() : UtcTimestamp.ToLocalTime().FormatLogDateTimeString())}, Activities: {string.Join(", ", activities)}";
		}

		public string LogShort(bool useUtcTime)
		{
			return Log(useUtcTime);
		}
	}
}
