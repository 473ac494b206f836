/*
 * Combines probable-activity sets weighted by how long each was observed. A pairwise merge passes
 * both durations in seconds as weights to the weighted merge and adds the durations. The array sum
 * scales each set by its share of the total time.
 */
using System.Linq;

namespace CyveTor.Places.Models
{
	public static class ProbableActivitiesWithDurationHelper
	{
		public static ProbableActivitiesWithDuration GetProbableActivitiesWithDuration(this ActivityInterval activityInterval)
		{
			return new ProbableActivitiesWithDuration(activityInterval.ProbableActivities, activityInterval.Duration);
		}

		/// <summary>
		/// The returned activities may be null when the weighted merge leaves no type.
		/// </summary>
		public static ProbableActivitiesWithDuration MergeProbableActivities(this ProbableActivitiesWithDuration probableActivities, ProbableActivitiesWithDuration otherProbableActivities, double? conjunctionThreshold = null)
		{
			return new ProbableActivitiesWithDuration(probableActivities.ProbableActivities.MergeProbableActivities(otherProbableActivities.ProbableActivities, (probableActivities.Duration.TotalSeconds, otherProbableActivities.Duration.TotalSeconds), conjunctionThreshold), probableActivities.Duration + otherProbableActivities.Duration);
		}

		public static ProbableActivity[] MergeProbableActivities(this ActivityInterval activityInterval, ActivityInterval otherActivityInterval)
		{
			return activityInterval.GetProbableActivitiesWithDuration().MergeProbableActivities(otherActivityInterval.GetProbableActivitiesWithDuration()).ProbableActivities;
		}

		public static ProbableActivity[] SumMergeProbableActivities(this ProbableActivitiesWithDuration[] probableActivitiesWithDuration)
		{
			var sumDuration = probableActivitiesWithDuration.Sum(x => x.Duration.TotalSeconds);

			// Each value is scaled by its interval's share of the total duration and floored
			// before being summed per type, and Unknown entries are dropped. Example: Walking 90
			// over 60s and Walking 60 over 30s give 60 + 20 = 80. An empty input yields an empty
			// array, not null.
			return probableActivitiesWithDuration.SelectMany(x => x.ProbableActivities.Where(y => y.ActivityType != ActivityType.Unknown).Select(y => new ProbableActivity { ActivityType = y.ActivityType, Value = (int)System.Math.Floor(y.Value * x.Duration.TotalSeconds / sumDuration) })).GroupBy(x => x.ActivityType).Where(x => x.Key != ActivityType.Unknown).Select(x => new ProbableActivity { ActivityType = x.Key, Value = x.Sum(y => y.Value) }).ToArray();
		}
	}
}
