/*
 * Cleans up a timeline of activity intervals by merging neighbouring intervals and rewriting their
 * probable activities against a GPS position track. Each merge method wraps the input in
 * delete-flag holders and walks it in order. Join then folds one interval into a surviving
 * neighbour, widens the survivor's span and flags the absorbed one, and the unflagged objects come
 * back in their original order. Most decisions come from GetPersonAndModelForActivityInternal,
 * which weighs the position intervals overlapping a period and cross-filters sensor and track
 * probabilities. The interval objects passed in are changed in place rather than copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;
using CyveTor.Places.Position;

namespace CyveTor.Places.Activity
{
  public partial class FixActivityIntervals
  {
    /// <summary>
    /// Adapts a filter that only needs the two neighbours to the three-argument overload, ignoring
    /// the sequence of following intervals.
    /// </summary>
    public static ActivityInterval[] MergeSequentialIntervals(ActivityInterval[] activityIntervals, Func<ActivityInterval, ActivityInterval, bool> filter)
    {
      return MergeSequentialIntervals(activityIntervals, (a1, a2, a3) => filter(a1, a2) );
    }

    /// <summary>
    /// Folds each interval into the one after it whenever the filter agrees, so a chain of merges
    /// ends in the last interval of the chain. For example, with A, B, C and a filter that always
    /// agrees: at i=1 A is joined into B, and at i=2 B is joined into C, leaving one C that spans A
    /// to C.
    /// </summary>
    public static ActivityInterval[] MergeSequentialIntervals(ActivityInterval[] activityIntervals, Func<ActivityInterval, ActivityInterval, IEnumerable<ActivityInterval>, bool> filter)
    {
      // The wrappers let an interval be marked as removed without shifting array positions, so the
      // indices used below stay valid.
      var objectsWithDeleteStatus = activityIntervals.Select(it => new ObjectWithDeleteStatus<ActivityInterval>() { Object = it, Delete = false }).ToArray();

      for (int i = 0; i < objectsWithDeleteStatus.Length; i++)
      {
        // The left neighbour is the closest earlier interval not yet absorbed. At i=0 there is
        // none, so the first interval is only ever a right neighbour.
        var current = objectsWithDeleteStatus.Take(i).Reverse().FirstOrDefault(it => it.Delete == false);
        if (current == null)
          continue;

        var next = objectsWithDeleteStatus.Skip(i).FirstOrDefault();
        if (next == null)
          continue;

        // The filter's third argument is the candidate itself followed by every interval after it,
        // whether or not any of them are flagged.
        var objectsAfterSkip = objectsWithDeleteStatus.Skip(i);
        if (filter(current.Object, next.Object, objectsAfterSkip.Select(it => it.Object)))
        {
          // The earlier interval is flagged and the candidate at i survives with the combined
          // span, so it becomes the left neighbour when i advances.
          Join(current, next);
        }
      }

      // Drops every absorbed interval and keeps the survivors in their original order.
      return objectsWithDeleteStatus.Where(it => it.Delete == false).Select(it => it.Object).ToArray();
    }

    /// <summary>
    /// Joins sequential still activities into one when the position track over them also says still.
    /// A single still activity confirmed by the track gets a fixed confidence.
    /// </summary>
    /// <param name="activityIntervals"></param>
    /// <param name="positionIntervals"></param>
    public static ActivityInterval[] ConjunctMergeStillWithGpxData(ActivityInterval[] activityIntervals, PositionInterval[] positionIntervals)
    {
      var objectsWithDeleteStatus = activityIntervals.Select(it => new ObjectWithDeleteStatus<ActivityInterval>() { Object = it, Delete = false }).ToArray();
      // Each unabsorbed interval in turn is the survivor into which the following run of the same
      // type may be folded.
      for (int i = 0; i < objectsWithDeleteStatus.Length; i++)
      {
        var current = objectsWithDeleteStatus[i];
        if (current.Delete)
          continue;

        // Joining always starts right after the survivor, so the survivor itself is never passed
        // to Join.
        var firstToJoin = i + 1;
        bool merged;
        // After a merge the run is rebuilt from the widened survivor, so intervals beyond the
        // absorbed ones can be taken in on the next pass.
        do
        {
          merged = false;
          // The run starts with the survivor itself (Skip(i) includes i) and takes unabsorbed
          // intervals while they share its type, which is read anew each time this line runs.
          var stillIntervals = objectsWithDeleteStatus.Skip(i).Where(it => it.Delete == false).TakeWhile(it => it.Object.ActivityType == current.Object.ActivityType).ToArray();
          // Tries the whole run first, then shortens it from the end until the track confirms
          // still over the covered time or nothing is left.
          while (!merged && stillIntervals.Length != 0)
          {
            if (!IsStillOnTrack(current.Object.ActivityType, stillIntervals.Select(it => it.Object).ToArray()))
            {
              stillIntervals = stillIntervals.Take(stillIntervals.Length - 1).ToArray();
              continue;
            }

            // A confirmed run of length one is only the survivor. It keeps its span, gets a fixed
            // confidence of 75 and ends the search without counting as a merge, which also ends
            // the do loop.
            if (stillIntervals.Length <= 1)
            {
              current.Object.ProbableActivities = new[] { new ProbableActivity() { ActivityType = current.Object.ActivityType, Value = 75 }};
              stillIntervals = stillIntervals.Take(stillIntervals.Length - 1).ToArray();
              continue;
            }

            // Array.IndexOf finds the wrapper by reference, giving the array position of the last
            // interval in the confirmed run.
            var lastStandingStillIndex = Array.IndexOf(objectsWithDeleteStatus, stillIntervals.Last());
            // For example, with the survivor at 3 and the run ending at 6, the range is 4, 5, 6
            // and each of those is folded into the survivor.
            var range = Enumerable.Range(firstToJoin, lastStandingStillIndex - firstToJoin + 1).ToList();
            foreach (var j in range)
            {
              // The argument order makes index j the absorbed side and current the survivor. Every
              // joined step overwrites the survivor's probabilities with the same single entry at
              // 75.
              Join(objectsWithDeleteStatus[j], current, new[]
                {
                  new ProbableActivity()
                  {
                    ActivityType = current.Object.ActivityType,
                    Value = 75
                  }
                });
            }

            merged = true;
          }
        } while (merged);
      }

      return objectsWithDeleteStatus.Where(it => it.Delete == false).Select(it => it.Object).ToArray();

      // Only Still can be confirmed by the track; the moving and unknown types always answer false
      // here.
      bool IsStillOnTrack(ActivityType type, ActivityInterval[] intervals)
      {
        switch (type)
        {
          case ActivityType.Unknown:
          case ActivityType.InVehicle:
          case ActivityType.OnBicycle:
          case ActivityType.Walking:
          case ActivityType.Running:
            return false;
          case ActivityType.Still:
            // The checked window runs from the first interval's start to the last interval's end.
            var rangeStart = intervals.First().Start;
            var rangeEnd = intervals.Last().End;
            // Overlap is tested inclusively, so a position interval that only touches the window
            // at one instant still counts.
            var overlappingIntervals = positionIntervals.Where(it => it.End >= rangeStart && it.Start <= rangeEnd).ToArray();
            // A single overlapping interval is used whole, even the parts outside the window. With
            // several, only their points inside the window are pooled into a new interval.
            var positionInterval = overlappingIntervals.Length == 1
              ? overlappingIntervals.Single()
              : PositionInterval.CreateIntervalOrNull(overlappingIntervals
                .SelectMany(it => it.Points.Where(point => point.Timestamp >= rangeStart && point.Timestamp <= rangeEnd))
                .ToArray());
            // With no position data over the window, the run cannot be confirmed as still.
            if (positionInterval == null)
              return false;

            return positionInterval.MostProbableActivityType() == ActivityType.Still;
          default:
            // Reached only for an ActivityType value that has no case above.
            throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
      }
    }

    /// <summary>
    /// Joins sequential movement activities that start within minActivityDuration from the first one, or that are shorter than it,
    /// when the probable activities joined with the position track confidently say it's a movement.
    /// </summary>
    /// <param name="activityIntervals"></param>
    /// <param name="positionIntervals"></param>
    /// <param name="positionPoints"></param>
    /// <param name="minActivityDuration"></param>
    /// <returns></returns>
    public static ActivityInterval[] MergeConjunctSequentialMovementWithGpxData(ActivityInterval[] activityIntervals, PositionInterval[] positionIntervals, PositionPoint[] positionPoints, TimeSpan minActivityDuration)
    {
      var objectsWithDeleteStatus = activityIntervals.Select(it => new ObjectWithDeleteStatus<ActivityInterval>() { Object = it, Delete = false }).ToArray();
      for (int i = 0; i < objectsWithDeleteStatus.Length; i++)
      {
        var current = objectsWithDeleteStatus[i];
        if (current.Delete)
          continue;

        // As in the still merge, joining always starts just after the survivor and the do loop
        // retries with the widened survivor until a pass merges nothing.
        var firstToJoin = i + 1;
        bool merged;
        do
        {
          merged = false;
          // The run includes the survivor and stops at the first Still or Unknown interval. It
          // also stops at the first interval that both starts more than minActivityDuration after
          // the survivor and lasts longer than minActivityDuration. Since the survivor's start
          // never changes, the window does not slide after a merge.
          var movementIntervals = objectsWithDeleteStatus.Skip(i).Where(it => it.Delete == false)
            .TakeWhile(it => it.Object.ActivityType != ActivityType.Still
                             && it.Object.ActivityType != ActivityType.Unknown
                             && (it.Object.Start - current.Object.Start <= minActivityDuration
                                 || it.Object.End - it.Object.Start <= minActivityDuration))
            .ToArray();

          // At least two intervals are needed, so a lone survivor is never rewritten here. Failing
          // runs are shortened from the end until one passes.
          while (!merged && movementIntervals.Length > 1)
          {
            var (canMerge, probableActivities) = MergeMovementIntervals(movementIntervals.Select(it => it.Object).ToArray());
            if (!canMerge)
            {
              movementIntervals = movementIntervals.Take(movementIntervals.Length - 1).ToArray();
              continue;
            }

            var lastMovementIndex = Array.IndexOf(objectsWithDeleteStatus, movementIntervals.Last());
            var range = Enumerable.Range(firstToJoin, lastMovementIndex - firstToJoin + 1).ToList();
            foreach (var j in range)
            {
              // Each absorbed interval hands the combined probabilities from
              // MergeMovementIntervals to the survivor.
              Join(objectsWithDeleteStatus[j], current, probableActivities);
            }

            merged = true;
          }
        } while (merged);
      }

      return objectsWithDeleteStatus.Where(it => it.Delete == false).Select(it => it.Object).ToArray();

      (bool canMerge, ProbableActivity[] probableActivities) MergeMovementIntervals(ActivityInterval[] intervals)
      {
        // Every interval in the run is judged against the track over the whole window, not only
        // its own span.
        var windowStart = intervals.First().Start;
        var windowEnd = intervals.Last().End;
        // Each interval keeps its duration, but its probabilities are replaced by the sensor side
        // that GetPersonAndModelForActivity returns for the window with the merge adjustment on.
        // The sum-merge then combines these across the run.
        var combined = intervals
          .Select(it => it.GetProbableActivitiesWithDuration())
          .Select(it => new ProbableActivitiesWithDuration(
            GetPersonAndModelForActivity(windowStart, windowEnd, it.ProbableActivities, positionIntervals, positionPoints, true).start,
            it.Duration))
          .ToArray()
          .SumMergeProbableActivities();

        var mostProbable = combined.MostProbableActivity();
        // A merge is allowed only when the combined result has a top entry that is not Still and
        // is at least 60.
        var isMovement = mostProbable != null
                         && mostProbable.ActivityType != ActivityType.Still
                         && mostProbable.Value >= 60;
        return (isMovement, combined);
      }
    }

    /// <summary>
    /// Similar to: <see cref="MergeConjunctSequentialMovementWithGpxData"/>
    /// But for sequential still activities, which are joined whenever the probable activities joined with the position track give any result.
    /// </summary>
    /// <param name="activityIntervals"></param>
    /// <param name="positionIntervals"></param>
    /// <param name="positionPoints"></param>
    /// <param name="minActivityDuration"></param>
    /// <returns></returns>
    public static ActivityInterval[] MergeConjunctSequentialShortStillWithGpxData(ActivityInterval[] activityIntervals, PositionInterval[] positionIntervals, PositionPoint[] positionPoints, TimeSpan minActivityDuration)
    {
      var objectsWithDeleteStatus = activityIntervals.Select(it => new ObjectWithDeleteStatus<ActivityInterval>() { Object = it, Delete = false }).ToArray();
      for (int i = 0; i < objectsWithDeleteStatus.Length; i++)
      {
        var current = objectsWithDeleteStatus[i];
        if (current.Delete)
          continue;

        var firstToJoin = i + 1;
        bool merged;
        do
        {
          merged = false;
          // The run includes the survivor and takes only Still intervals under the same
          // start-distance-or-short-duration rule as the movement merge.
          var stillIntervals = objectsWithDeleteStatus.Skip(i).Where(it => it.Delete == false)
            .TakeWhile(it => it.Object.ActivityType == ActivityType.Still
                             && (it.Object.Start - current.Object.Start <= minActivityDuration
                                 || it.Object.End - it.Object.Start <= minActivityDuration))
            .ToArray();

          while (!merged && stillIntervals.Length > 1)
          {
            var (canMerge, probableActivities) = MergeShortStillIntervals(stillIntervals.Select(it => it.Object).ToArray());
            if (!canMerge)
            {
              stillIntervals = stillIntervals.Take(stillIntervals.Length - 1).ToArray();
              continue;
            }

            var lastStandingStillIndex = Array.IndexOf(objectsWithDeleteStatus, stillIntervals.Last());
            var range = Enumerable.Range(firstToJoin, lastStandingStillIndex - firstToJoin + 1).ToList();
            foreach (var j in range)
            {
              Join(objectsWithDeleteStatus[j], current, probableActivities);
            }

            merged = true;
          }
        } while (merged);
      }

      return objectsWithDeleteStatus.Where(it => it.Delete == false).Select(it => it.Object).ToArray();

      (bool canMerge, ProbableActivity[] probableActivities) MergeShortStillIntervals(ActivityInterval[] intervals)
      {
        var windowStart = intervals.First().Start;
        var windowEnd = intervals.Last().End;
        // Unlike the movement merge, the intervals are combined pairwise from left to right with
        // MergeProbableActivities using the value 50, and only the probabilities of the final
        // result are kept.
        var combined = intervals
          .Select(it => it.GetProbableActivitiesWithDuration())
          .Select(it => new ProbableActivitiesWithDuration(
            GetPersonAndModelForActivity(windowStart, windowEnd, it.ProbableActivities, positionIntervals, positionPoints, true).start,
            it.Duration))
          .ToArray()
          .Aggregate((first, second) => first.MergeProbableActivities(second, 50))
          .ProbableActivities;

        // Any non-empty combined result allows the merge; there is no confidence threshold.
        return (combined.Any(), combined);
      }
    }

    /// <summary>
    /// Still activity that is small in duration, don't say much about how long we were standing at a place so we don't want to count them in as a place.
    /// Still stays only if the place threshold gives Still and the activity is longer than nonPlaceDuration, otherwise Still is removed from the probable activities.
    /// </summary>
    /// <param name="activities"></param>
    /// <param name="placeThreshold">In percent units, 0-100</param>
    /// <param name="nonPlaceDuration">Duration that a still activity has to exceed to be kept as a place</param>
    /// <returns></returns>
    public static ActivityInterval[] CleanStillFromNonPlaceActivities(ActivityInterval[] activities, int placeThreshold, TimeSpan nonPlaceDuration)
    {
      // Each activity is changed in place, and the same array is returned.
      foreach (var activity in activities)
      {
        var extractPlaceThreshold = activity.ProbableActivities.GetActivityTypeWithCertainty(placeThreshold);
        // Still is kept only when both conditions hold. For example, with nonPlaceDuration of five
        // minutes, a five-minute still activity loses Still because the comparison is strictly
        // greater.
        if (extractPlaceThreshold == ActivityType.Still
            && activity.Duration > nonPlaceDuration
            )
          continue;

        var probableActivities = activity.ProbableActivities
              .Where(it => it.ActivityType != ActivityType.Still).ToArray();

        // If Still was the only entry, removing it would leave nothing, so the activity keeps its
        // original list.
        if (probableActivities.Any())
          activity.ProbableActivities = probableActivities;
      }
      return activities;
    }

    /// <summary>
    /// Applies JoinSensorDataWithGpxData to every interval, still ones included, changing each in
    /// place and returning the same array.
    /// </summary>
    public static ActivityInterval[] ConjunctMovementWithGpxData(ActivityInterval[] activityIntervals, PositionInterval[] positionIntervals, PositionPoint[] positionPoints)
    {
      foreach (var activityInterval in activityIntervals)
      {
        JoinSensorDataWithGpxData(activityInterval, positionIntervals, positionPoints);
      }
      return activityIntervals;
    }

    /// <summary>
    /// To every activity that is not still, add aggregated information about what the sensors and the position track thought the activity is.
    /// The information is calculated on a copy of the activity; when the copy turns to still, it is used only if allowNewStillActivity is set.
    /// </summary>
    /// <param name="activityIntervals"></param>
    /// <param name="positionIntervals"></param>
    /// <param name="positionPoints"></param>
    /// <param name="allowNewStillActivity"></param>
    public static ActivityInterval[] JoinMovementSensorDataWithGpxData(ActivityInterval[] activityIntervals, PositionInterval[] positionIntervals, PositionPoint[] positionPoints, bool allowNewStillActivity=false)
    {
      foreach (var activityInterval in activityIntervals.Where(it => it.ActivityType != ActivityType.Still))
      {
        ActivityInterval stillInterval = activityInterval.Clone();
        // Join sensor data with the copy so that the original stays untouched until the result is known
        JoinSensorDataWithGpxData(stillInterval, positionIntervals, positionPoints);
        // The loop only visits intervals that were not still when enumerated, so without
        // allowNewStillActivity this skips exactly those whose joined copy now reads as Still.
        if (!allowNewStillActivity
            && (activityInterval.ActivityType == ActivityType.Still) != (stillInterval.ActivityType == ActivityType.Still))
        {
          continue;
        }

        // A copy that ends up Unknown leaves the original's probabilities as they were.
        if (stillInterval.ActivityType != ActivityType.Unknown)
        {
          activityInterval.ProbableActivities = stillInterval.ProbableActivities;
        }
      }
      return activityIntervals;
    }

    /// <summary>
    /// Replaces the probable activities of the activity with the sensor data joined with the position track.
    /// </summary>
    /// <param name="activityInterval">Activity to join data</param>
    /// <param name="positionIntervals">Position intervals to calculate accuracy</param>
    /// <param name="positionPoints"></param>
    public static void JoinSensorDataWithGpxData(ActivityInterval activityInterval, PositionInterval[] positionIntervals, PositionPoint[] positionPoints)
    {
      // Only the sensor side and the track side of the result are used here; the dominance flag is
      // discarded.
      var (startProbableActivities, endProbableActivities, _) = GetPersonAndModelForActivityInternal(activityInterval.Start, activityInterval.End, activityInterval.ProbableActivities, positionIntervals, positionPoints);

      // When no sensor entry survives the cross-filter, the activity keeps its own probabilities
      // instead of being emptied.
      if (!startProbableActivities.Any())
        return;

      activityInterval.ProbableActivities = startProbableActivities.MergeProbableActivities(endProbableActivities);
    }

    /// <summary>
    /// Same as <see cref="GetPersonAndModelForActivityInternal"/>, but when merging long activities where the sensors don't know the activity
    /// and no single position interval covers it, the sensor data of the activity itself is used, without Still when the track says otherwise.
    /// </summary>
    private static (ProbableActivity[] start, ProbableActivity[] end, bool hasDominantPositionInterval) GetPersonAndModelForActivity(DateTime activityStart, DateTime activityEnd, ProbableActivity[] activityProbableActivities, PositionInterval[] positionIntervals, PositionPoint[] positionPoints, bool adjustForMerge)
    {
      // The merge adjustment applies only to periods longer than an hour whose sensor side reads
      // as Unknown. Every other case returns the base result unchanged.
      var (start, end, hasDominantPositionInterval) = GetPersonAndModelForActivityInternal(activityStart, activityEnd, activityProbableActivities, positionIntervals, positionPoints);

      if (!adjustForMerge)
        return (start, end, hasDominantPositionInterval);

      bool moreThanOneHour = activityEnd - activityStart > TimeSpan.FromMinutes(60);
      if (moreThanOneHour == false)
        return (start, end, hasDominantPositionInterval);

      if (start.MostProbableActivityType() != ActivityType.Unknown)
        return (start, end, hasDominantPositionInterval);

      // When a single position interval covers at least 80% of the period, the track side is used
      // as both results.
      if (hasDominantPositionInterval)
        return (end, end, hasDominantPositionInterval);

      // A missing Still entry is treated as Still at 0, so the 80 threshold below cannot be met.
      var stillActivity = activityProbableActivities.SingleOrDefault(it => it.ActivityType == ActivityType.Still)
                          ?? new ProbableActivity() { ActivityType = ActivityType.Still, Value = 0 };

      // A confident non-still sensor reading, for example Walking at 65, becomes a single entry of
      // that type at 75.
      if (activityProbableActivities.MostProbableActivity().Value >= 60
          && activityProbableActivities.MostProbableActivityType() != ActivityType.Still)
      {
        start = new ProbableActivity[] { new ProbableActivity() { ActivityType = activityProbableActivities.MostProbableActivityType(), Value = 75 } };
        return (start, end, hasDominantPositionInterval);
      }

      var positionInterval = PositionInterval.Create(activityStart, activityEnd, positionPoints);
      // The sensor data is kept whole, Still included, when there are no points to build a track
      // from, when the sensors are at least 80 sure of Still, or when the track itself says Still.
      if (positionInterval == null
          || stillActivity.Value >= 80
          || positionInterval.MostProbableActivityType() == ActivityType.Still)
      {
        return (activityProbableActivities, end, hasDominantPositionInterval);
      }

      // Otherwise the track disagrees with still, so Still is removed from the sensor data.
      start = activityProbableActivities.Where(it => it.ActivityType != ActivityType.Still).ToArray();
      return (start, end, hasDominantPositionInterval);
    }

    /**
     * Weighs the position intervals overlapping the given period by their share of it and gives back
     * the sensor data and the position data, each kept only where the other one agrees or where it is confident enough.
     */
    private static (ProbableActivity[] start, ProbableActivity[] end, bool hasDominantPositionInterval) GetPersonAndModelForActivityInternal(DateTime start, DateTime end, ProbableActivity[] probableActivities, PositionInterval[] positionIntervals, PositionPoint[] positionPoints)
    {
      var hasDominantPositionInterval = false;
      var sensorActivities = probableActivities;

      // Each overlapping position interval is weighted by the share of the period it covers. For
      // example, an interval covering 60 of 100 seconds gets weight 0.6.
      var weightedIntervals = positionIntervals
        .Where(it => it.End >= start && it.Start <= end)
        .Select(it => new
        {
          Interval = it,
          Overlap = new TimeSpan(Math.Min(it.End.Ticks, end.Ticks) - Math.Max(it.Start.Ticks, start.Ticks))
        })
        .Select(it => new
        {
          it.Interval,
          it.Overlap,
          Weight = it.Overlap.TotalSeconds / (end - start).TotalSeconds
        })
        .ToArray();

      // A weight of at least 0.8 makes an interval dominant. SingleOrDefault throws if more than
      // one interval reaches it.
      var dominantInterval = weightedIntervals.SingleOrDefault(it => it.Weight >= 0.8);
      if (dominantInterval != null)
        hasDominantPositionInterval = true;

      // Without a dominant interval, each interval weighted at least 0.1 has its values scaled by
      // its weight and floored, so 80 at weight 0.6 gives 48. The scaled lists are then merged. If
      // none qualifies, the sensor data stands in for the track.
      var positionActivities = dominantInterval?.Interval.CalculateProbableActivities()
                               ?? weightedIntervals
                                 .Where(it => it.Weight >= 0.1)
                                 .Select(it => it.Interval.CalculateProbableActivities()
                                   .Select(activity => new ProbableActivity()
                                   {
                                     ActivityType = activity.ActivityType,
                                     Value = (int) Math.Floor(activity.Value * it.Weight)
                                   })
                                   .ToArray())
                                 .DefaultIfEmpty(sensorActivities)
                                 .Aggregate((first, second) => first.MergeProbableActivities(second));

      // When the sensors know nothing, the track result replaces them, so both sides below come
      // from the same data.
      if (sensorActivities.All(it => it.ActivityType == ActivityType.Unknown))
        sensorActivities = positionActivities;

      // A sensor entry needs at least 20 and must appear in the track result, unless no interval
      // dominates and it reaches 50 on its own. For example, without a dominant interval, Walking
      // at 55 survives even if the track has no Walking.
      var activityStart = sensorActivities.Where(it => it.Value >= 20)
        .Where(it => (!hasDominantPositionInterval && it.Value >= 50)
                      || positionActivities.Any(other => other.ActivityType == it.ActivityType)).ToArray();
      // The track side is filtered the same way against the sensor entries.
      var activityEnd = positionActivities.Where(it => it.Value >= 20)
        .Where(it => (!hasDominantPositionInterval && it.Value >= 50)
                      || sensorActivities.Any(other => other.ActivityType == it.ActivityType)).ToArray();

      return (activityStart, activityEnd, hasDominantPositionInterval);
    }

    private static PositionDetectionEvent[] GetAllUseableDateTimes(DateTime start, DateTime end, PositionDetectionEvent[] positionDetectionEvents, TimeSpan timeSpan)
    {
      // Keeps events within timeSpan before start through timeSpan after end, with both bounds
      // inclusive.
      return positionDetectionEvents.Where(it => start - timeSpan <= it.UtcTimestamp && it.UtcTimestamp <= end + timeSpan)
        .ToArray();
    }

    /// <summary>
    /// The first argument is always the absorbed interval and the second the survivor, whose object
    /// is changed in place and stays in the result.
    /// </summary>
    private static void Join(ObjectWithDeleteStatus<ActivityInterval> current, ObjectWithDeleteStatus<ActivityInterval> next, ProbableActivity[] probableActivities = null)
    {
      var newInterval = next.Object;
      // Given probabilities replace the survivor's; otherwise the survivor's probabilities are
      // merged with the absorbed one's.
      newInterval.ProbableActivities = probableActivities ?? next.Object.MergeProbableActivities(current.Object);

      // Only one end of the survivor is moved, toward the absorbed interval. For example, with the
      // survivor at 0–20 min and the absorbed interval at 20–40 min, the survivor becomes 0–40
      // min.
      if (current.Object.Start > next.Object.Start)
        newInterval.End = current.Object.End;
      else
        newInterval.Start = current.Object.Start;

      // Flagging rather than removing keeps positions stable for callers that index into the
      // wrapper array.
      current.Delete = true;
    }
  }
}
