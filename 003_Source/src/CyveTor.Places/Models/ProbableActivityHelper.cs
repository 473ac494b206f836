/*
 * Ranks, merges and tests arrays of probable activities. Ranking picks the highest score. The
 * weighted merge scales two arrays by normalized weights, sums the scores per type, and can drop
 * weak types that appear on one side only. The undecided checks treat a top score below 50 as
 * having no clear winner, then test whether a given type still reaches a threshold.
 */
using System;
using System.Linq;

namespace CyveTor.Places.Models
{
    public static class ProbableActivityHelper
    {
        public static ProbableActivity MostProbableActivity(this ActivityDetectionEvent activityDetectionEvent)
        {
            return activityDetectionEvent.ProbableActivities.MostProbableActivity();
        }

        public static ActivityType MostProbableActivityType(this ProbableActivity[] probableActivities)
        {
            var mostProbableActivity = probableActivities.MostProbableActivity();
			// A null result from an empty array is reported as Unknown.
			return mostProbableActivity == null ? ActivityType.Unknown : mostProbableActivity.ActivityType;
        }

        public static ProbableActivity MostProbableActivity(this ProbableActivity[] probableActivities)
        {
            // Empty input gives null. On tied scores the earlier entry wins, because
            // OrderByDescending is a stable sort.
            return probableActivities.OrderByDescending(x => x.Value).FirstOrDefault();
        }

        public static ProbableActivity[] MergeProbableActivities(this ProbableActivity[] probableActivities, ProbableActivity[] otherProbableActivities, double? conjunctionThreshold = null)
        {
            // Equal weights halve every score, so Walking 80 and Walking 60 merge to 40 + 30 = 70.
            return MergeProbableActivities(probableActivities, otherProbableActivities, (0.5, 0.5), conjunctionThreshold);
        }

        public static ProbableActivity[] MergeProbableActivities(this ProbableActivity[] probableActivities,ProbableActivity[] otherProbableActivities,(double weight1, double weight2) weights, double? conjunctionThreshold)
        {
            var weightSum = weights.weight1 + weights.weight2;
            // Each array is scaled by its own weight's share of the sum. Weights (30, 90) scale
            // the first array by 0.25 and the other by 0.75, so scores of 80 and 40 become 20 and
            // 30.
            var weightModifier = weights.weight2 / weightSum;
            var otherWeightModifier = weights.weight1 / weightSum;

            var normalizedProbableActivities = probableActivities.Select(x => new ProbableActivity { ActivityType = x.ActivityType, Value = (int)Math.Floor(x.Value * otherWeightModifier) }).ToArray();
            var normalizedOtherProbableActivities = otherProbableActivities.Select(x => new ProbableActivity { ActivityType = x.ActivityType, Value = (int)Math.Floor(x.Value * weightModifier) }).ToArray();

            // Because && binds tighter than ||, setting a threshold keeps a type only if it
            // appears more than once or its single scaled score exceeds the threshold, and none of
            // its scores is negative. Unknown is always removed, and an empty result becomes null
            // through AnyOrDefault, so callers must handle null.
            return normalizedProbableActivities.Concat(normalizedOtherProbableActivities).GroupBy(x => x.ActivityType).Where(x => x.Key != ActivityType.Unknown).Where(x => conjunctionThreshold == null || (x.Count() > 1 || x.Single().Value > conjunctionThreshold) && x.All(y => y.Value >= 0)).Select(x => new ProbableActivity { ActivityType = x.Key, Value = x.Sum(y => y.Value) }).ToArray().AnyOrDefault();
        }

        public static ProbableActivity[] AnyOrDefault(this ProbableActivity[] probableActivities)
        {
            if (!probableActivities.Any())
            {
                return null;
            }

            return probableActivities;
        }

        public static bool IsProbableActivitiesMoreSimilarThanOther(this ProbableActivity[] comparedTo, ProbableActivity[] probableActivities, ProbableActivity[] otherProbableActivities)
        {
            // Only the first type, in descending enum order, that is found in either array decides
            // the result. If it is present only in the first array the result is true. If it is
            // present only in the second, the result is false, because a lifted comparison with
            // null is false. If it is in both, the scores are compared. If no type is found, the
            // result is true. SingleOrDefault throws if a type repeats within an array.
            foreach (var probableActivity in comparedTo.OrderByDescending(x => x.ActivityType))
            {
                var matchingProbableActivity = probableActivities.SingleOrDefault(x => x.ActivityType == probableActivity.ActivityType);
                var mostProbableActivityA = matchingProbableActivity == null ? (int?)null : matchingProbableActivity.Value;

                var matchingOtherProbableActivity = otherProbableActivities.SingleOrDefault(x => x.ActivityType == probableActivity.ActivityType);
                var mostProbableActivityB = matchingOtherProbableActivity == null ? (int?)null : matchingOtherProbableActivity.Value;

                if (mostProbableActivityA == null && mostProbableActivityB == null)
                {
                    continue;
                }

                if (mostProbableActivityA != null && mostProbableActivityB == null)
                {
                    return true;
                }

                return mostProbableActivityA >= mostProbableActivityB;
            }

            return true;
        }

        public static bool IsUndecidedAndActivityTypeIsOneOfOptions(this ProbableActivity[] probableActivities, ActivityType activityType, double threshold = 20)
        {
            if (probableActivities.IsUndecided())
            {
                return probableActivities.IsOneOfOptions(activityType, threshold);
            }

            return false;
        }

        public static bool IsUndecided(this ProbableActivity[] probableActivities)
        {
            // Needs a non-empty array, since MostProbableActivity returns null for an empty one.
            return probableActivities.MostProbableActivity().Value < 50;
        }

        public static bool IsOneOfOptions(this ProbableActivity[] probableActivities, ActivityType activityType, double threshold = 20)
        {
            // The type must be present with a score of at least the threshold, which is 20 by
            // default.
            return probableActivities.Any(x => x.Value >= threshold && x.ActivityType == activityType);
        }
    }
}
