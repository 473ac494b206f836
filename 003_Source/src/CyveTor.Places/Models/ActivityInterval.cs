/*
 * Holds a time span with a set of scored activities and picks the highest-scored one as the
 * interval's activity. Assigning ProbableActivities replaces the lazily computed maximum, so the
 * pick is only recomputed after a new array is set. Clone goes through the same setter.
 */
using System;
using System.Linq;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
	public class ActivityInterval : ILog
	{
		ProbableActivity[] probableActivities;
		/// <summary>
		/// Null until ProbableActivities is first assigned, so reading MostProbableActivity before
		/// that throws.
		/// </summary>
		Lazy<ProbableActivity> mostProbableActivity;

		public DateTime Start { get; set; }
		public DateTime End { get; set; }

		public ActivityType ActivityType
		{
			// An empty activity array makes the maximum null, so this falls back to the enum's
			// default member.
			get { return MostProbableActivity?.ActivityType ?? default(ActivityType); }
		}

		public ProbableActivity MostProbableActivity
		{
			get { return mostProbableActivity.Value; }
		}
		
		public ProbableActivity[] ProbableActivities
		{
			get { return this.probableActivities; }
			set
			{
				probableActivities = value;
				// OrderByDescending is stable, so among equal values the first in the array wins.
				// Once read, the result is cached, and later changes to the array's elements do
				// not update it.
				mostProbableActivity = new Lazy<ProbableActivity>(() => ProbableActivities.OrderByDescending(x => x.Value).FirstOrDefault());
			}
		}

		public TimeSpan Duration
		{
			get { return End - Start; }
		}

		public string Log(bool useUtcTime)
		{
			var detectedActivities = string.Join
				(
					", ",
					ProbableActivities.OrderByDescending(a => a.Value)
										.Select(a => $"{a.ActivityType.ToString()}={a.Value}")
				);

			string start = (useUtcTime ? Start.FormatLogDateTimeString() : Start.ToLocalTime().FormatLogDateTimeString());
			string end = (useUtcTime ? End.FormatLogDateTimeString() : End.ToLocalTime().FormatLogDateTimeString());
			return $"start = {start} | end = {end} | duration = {End - Start} | activity = {this.ActivityType} | detected: {detectedActivities}";
		}
		
		public string LogShort(bool useUtcTime)
		{
			return "start = " + (useUtcTime ? Start.FormatLogDateTimeString() : Start.ToLocalTime().FormatLogDateTimeString()) +
			       " | end = " + (useUtcTime ? End.FormatLogDateTimeString() : End.ToLocalTime().FormatLogDateTimeString()) +
			       " | activity = " + this.ActivityType;
		}

		/// <summary>
		/// Keeps this interval's activities whose type also occurs in detectedActivities and takes
		/// the highest-valued one. It returns that activity's ActivityType as an int, or null when
		/// no type is shared.
		/// </summary>
		internal int? FindMatchingValue(ProbableActivity[] detectedActivities)
		{
			var matchedActivity = ProbableActivities
				.Where(pa => detectedActivities.Any(da => da.ActivityType == pa.ActivityType))
				.OrderByDescending(x => x.Value)
				.FirstOrDefault();
				
			if (matchedActivity == null)
				return null;

			return (int) matchedActivity.ActivityType;
		}

		public ActivityInterval Clone()
		{
			var clone = new ActivityInterval()
			{
				Start = Start,
				End = End,
				ProbableActivities = ProbableActivities
					.Select(probableActivity => probableActivity.Clone())
					.ToArray()
			};

			return clone;
		}
	}
}
