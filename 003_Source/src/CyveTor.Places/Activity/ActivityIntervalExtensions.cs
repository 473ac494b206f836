/*
 * Helpers for activity classification: they copy interval arrays, compare two intervals by their
 * leading probable activity, and pick a confident activity type from a sensor prediction. Both
 * GetActivityTypeWithCertainty overloads first call NormalizeProbableActivities, which rescales
 * values to shares of about 100 and sorts them largest first. They then take the first entry that
 * reaches the threshold, which is the strongest one.
 */
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places.Activity {
    public static class ActivityIntervalExtensions {
        /// <summary>
        /// Builds a new array from each element's own Clone() result.
        /// </summary>
        public static ActivityInterval[] Clone(this ActivityInterval[] activityIntervals) {
            return activityIntervals.Select(x => x.Clone()).ToArray();
        }

        /// <summary>
        /// Only the first entry of each ProbableActivities is compared, so its order matters. The
        /// result is true only when both types are equal and both values are at or above
        /// matchingThreshold. Example with threshold 70: the same type at 80 and at 65 gives false,
        /// and an empty list on either side also gives false.
        /// </summary>
        public static bool IsSameActivityType(this ActivityInterval interval,
                                              ActivityInterval otherInterval,
                                              int matchingThreshold) {
            ProbableActivity activity = interval.ProbableActivities.FirstOrDefault();
            ProbableActivity otherActivity = otherInterval.ProbableActivities.FirstOrDefault();
            if (activity == null || otherActivity == null
                || activity.ActivityType != otherActivity.ActivityType) {
                return false;
            }

            if (activity.Value >= matchingThreshold
                && otherActivity.Value >= matchingThreshold) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares only the two ActivityType properties and ignores probabilities.
        /// </summary>
        public static bool IsSameActivityTypeLegacy(this ActivityInterval interval,
                                                    ActivityInterval otherInterval,
                                                    int matchingThreshold) {
            return interval.ActivityType == otherInterval.ActivityType;
        }

        /// <summary>
        /// Keeps only types listed in probableActivityTypes before normalizing, so shares are
        /// recomputed among the allowed types. Example: types A 30, B 30 and C 40, with only A and
        /// B allowed, become 50 and 50. If nothing passes the filter, normalization yields Unknown
        /// at 100, which is returned for any threshold up to 100.
        /// </summary>
        public static ActivityType? GetActivityTypeWithCertainty(
            this ProbableActivity[] sensorPrediction,
            ActivityType[] probableActivityTypes,
            int matchingThreshold) {
            ProbableActivity[] normalizedActivity
                = sensorPrediction.NormalizeProbableActivities(
                    filter: (y) => probableActivityTypes.Contains(y.ActivityType));

            // The list is sorted descending, so the first entry that passes is the highest share;
            // null means no type reached the threshold.
            ProbableActivity sensorPredictionResult
                = normalizedActivity
                 .FirstOrDefault(
                      predicate: (x) => x.Value >= matchingThreshold);
            if (sensorPredictionResult == null) {
                return null;
            }

            return sensorPredictionResult.ActivityType;
        }

        /// <summary>
        /// Works like the filtered overload but normalizes over every predicted type. Example:
        /// values 60 and 20 rescale to 75 and 25, so threshold 70 returns the first type and
        /// threshold 80 returns null.
        /// </summary>
        public static ActivityType? GetActivityTypeWithCertainty(
            this ProbableActivity[] sensorPrediction,
            int matchingThreshold) {
            ProbableActivity[] normalizedActivity
                = sensorPrediction.NormalizeProbableActivities(null);

            ProbableActivity sensorPredictionResult
                = normalizedActivity
                 .FirstOrDefault(
                      predicate: (x) => x.Value >= matchingThreshold);

            if (sensorPredictionResult == null) {
                return null;
            }

            return sensorPredictionResult.ActivityType;
        }

        /// <summary>
        /// A null filter keeps every entry. ToDictionary throws ArgumentException when two entries
        /// share an ActivityType, so the input must hold each type only once.
        /// </summary>
        public static ProbableActivity[] NormalizeProbableActivities(
            this ProbableActivity[] sensorPrediction,
            System.Func<ProbableActivity, bool> filter) {
            // Each value is multiplied by 100 divided by the total and then rounded up, so the
            // shares can add up to slightly more than 100. Example: three types at 1 each give
            // 33.3 apiece, which round to 34 for a total of 102. Entries that round to 0 are
            // dropped.
            var weights
                = sensorPrediction
                 .Where(filter ?? ((x) => true))
                 .ToDictionary(
                      x => x.ActivityType,
                      x => x.Value);

            // Find summ of all probable activity values
            var scale = 100f / weights.Values.Sum();

            // Normalize every probable activity value, so summ would be 100f
            var reweighted = weights
                            .Select(x => new ProbableActivity {
                                         ActivityType = x.Key,
                                         Value        = (int) System.Math.Ceiling(x.Value * scale)
                                     })
                            .Where(x => x.Value > 0)
                            .OrderByDescending(x => x.Value);

            // When nothing remains, for example when the filter matched no type, a single Unknown
            // entry at 100 is returned, so the result is never empty.
            return reweighted.DefaultIfEmpty(
                                  new ProbableActivity {
                                      ActivityType = ActivityType.Unknown,
                                      Value        = 100
                                  })
                             .ToArray();
        }
    }
}
