/*
 * Builds and cleans a time-ordered track of position points. Detection events become points, and
 * runs of points whose accuracy exceeds a limit are replaced with filled or interpolated points,
 * guided by activity intervals around the run. Consecutive points are paired into two-point
 * intervals, and the Merge passes fold touching intervals together. Each merge pass wraps
 * intervals with a delete flag, stores the union in the later wrapper, flags the earlier one, and
 * drops flagged entries at the end. An interval is only merged with the last surviving interval
 * when its Start equals that interval's End exactly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Core.Extensions;
using CyveTor.Places.Activity;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
	public static partial class FixPositionIntervals
	{
		/// <summary>
		/// Pairs each point with its predecessor when the gap is at most maxSpan (inclusive), so
		/// larger gaps split the track. For example, points at 0, 5 and 20 minutes with maxSpan 10
		/// minutes give one interval, [0,5]. Fewer than two points give an empty array.
		/// </summary>
		public static PositionInterval[] GetPositionIntervals(PositionPoint[] positionPoints, TimeSpan maxSpan)
		{
			PositionPoint previousPosition = null;
			var result = new List<PositionInterval>();
			for (int i = 0; i < positionPoints.Length; i++)
			{
				var position = positionPoints[i];
				if (previousPosition != null)
				{
					if ((position.Timestamp - previousPosition.Timestamp) <= maxSpan)
						result.Add(new PositionInterval(new[] { previousPosition, position }));
				}
				previousPosition = position;
			}

			return result.ToArray();
		}

		/// <summary>
		/// Because each merge stores the union in the current wrapper, that merged interval becomes
		/// the next iteration's previous. So a run of touching intervals keeps growing, and
		/// tolerance is measured from the run's first point to the newest end point.
		/// </summary>
		public static PositionInterval[] MergeStillIntervals(PositionInterval[] positionIntervals,
															double tolerance,
															double? minAccuracy)
		{
			var intervals = positionIntervals
										.Select(pos => new ObjectWithDeleteStatus<PositionInterval>() { Object = pos, Delete = false })
										.ToArray();

			for (var i = 0; i < intervals.Length; i++)
			{
				// The previous interval is the nearest earlier wrapper not yet flagged, which
				// after merges is the accumulated interval. The backward scan makes the pass
				// quadratic in the interval count.
				var previousInterval = intervals.Take(i).Reverse().FirstOrDefault(interval => interval.Delete == false);
				var currentInterval = intervals.Skip(i).FirstOrDefault();

				if (previousInterval == null || currentInterval == null || currentInterval.Object.Start - previousInterval.Object.End != TimeSpan.Zero)
					continue;

				// An end point whose Accuracy value is above minAccuracy blocks the merge. A null
				// minAccuracy disables this check.
				if (minAccuracy != null && currentInterval.Object.EndPoint.Accuracy > minAccuracy)
					continue;

				// Distance is taken from the accumulated start to the candidate end, not between
				// neighbouring points.
				if (previousInterval.Object.StartPoint.Location.DistanceTo(currentInterval.Object.EndPoint.Location) >= tolerance)
					continue;

				Merge(previousInterval, currentInterval);
			}

			intervals = intervals
									.Where(interval => interval.Delete == false)
									.ToArray();

			return intervals.Select(interval => interval.Object).ToArray();
		}

		public static PositionInterval[] MergeUnknownMovementIntervals(PositionInterval[] positionIntervals)
		{
			var intervals = positionIntervals
										.Select(pos => new ObjectWithDeleteStatus<PositionInterval>() { Object = pos, Delete = false })
										.ToArray();

			for (var i = 0; i < intervals.Length; i++)
			{
				var previousInterval = intervals.Take(i).Reverse().FirstOrDefault(interval => interval.Delete == false);
				var currentInterval = intervals.Skip(i).FirstOrDefault();
				// Computed before any merge at this step: the last interval of the run starting at
				// i whose movement state is not True.
				var endInterval = intervals.Skip(i)
										.TakeWhile(interval => interval.Object.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) != MovingInHorizontal.True)
										.LastOrDefault();

				if (previousInterval == null || currentInterval == null || currentInterval.Object.Start - previousInterval.Object.End != TimeSpan.Zero)
					continue;

				if (previousInterval.Object.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) == MovingInHorizontal.True ||
					currentInterval.Object.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) == MovingInHorizontal.True)
					continue;

				// Because && binds tighter than ||, this merges when previous is Unknown, or when
				// current is Unknown and merging keeps the reference state, or when the non-moving
				// run ends less than 7 minutes after previous ends.
				if (previousInterval.Object.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) == MovingInHorizontal.Unknown ||
					currentInterval.Object.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) == MovingInHorizontal.Unknown &&
					AreEquivalentIntervals(previousInterval.Object, currentInterval.Object) ||
					endInterval == null ||
					endInterval.Object.End - previousInterval.Object.End < TimeSpan.FromMinutes(7))
				{
					Merge(previousInterval, currentInterval);
				}
			}

			intervals = intervals
									.Where(interval => interval.Delete == false)
									.ToArray();

			return intervals.Select(interval => interval.Object).ToArray();
		}

		static PositionPoint AsPositionPoint(this PositionDetectionEvent logEntry)
		{
			return new PositionPoint(logEntry.UtcTimestamp, logEntry.Location, logEntry.Accuracy);
		}

		/// <summary>
		/// The union drops a boundary point shared by two touching intervals, and the sort restores
		/// time order. An explicit positionPoints array replaces the union entirely.
		/// </summary>
		static void Merge(ObjectWithDeleteStatus<PositionInterval> a,
							ObjectWithDeleteStatus<PositionInterval> b,
							PositionPoint[] positionPoints = null)
		{
			b.Object = new PositionInterval(positionPoints ??
								a.Object.Points.Union(b.Object.Points).OrderBy(positionPoint => positionPoint.Timestamp).ToArray());
			a.Delete = true;
		}

		/// <summary>
		/// Non-mutating variant that returns the combined interval without flagging anything.
		/// </summary>
		static PositionInterval Merge(PositionInterval intervalA, PositionInterval intervalB)
		{
			return new PositionInterval(
				intervalA.Points.Union(intervalB.Points).OrderBy(positionPoint => positionPoint.Timestamp).ToArray()
			);
		}

		/// <summary>
		/// The filter receives the accumulated previous interval, the current one, and every
		/// interval from the current position onward.
		/// </summary>
		public static PositionInterval[] MergeSequentialIntervals(PositionInterval[] positionIntervals,
									Func<PositionInterval, PositionInterval, IEnumerable<PositionInterval>, bool> filter)
		{
			var intervals = positionIntervals
										.Select(pos => new ObjectWithDeleteStatus<PositionInterval>() { Object = pos, Delete = false })
										.ToArray();

			for (var i = 0; i < intervals.Length; i++)
			{
				var previousInterval = intervals.Take(i).Reverse().FirstOrDefault(interval => interval.Delete == false);
				// Lazy sequence, evaluated inside the filter, so it reflects wrapper contents at
				// that moment, including the current interval.
				var remainingIntervals = intervals.Skip(i);
				if (previousInterval == null)
					continue;

				var currentInterval = intervals.Skip(i).FirstOrDefault();

				if (currentInterval == null || currentInterval.Object.Start - previousInterval.Object.End != TimeSpan.Zero)
					continue;

				if (filter(previousInterval.Object, currentInterval.Object, remainingIntervals.Select(interval => interval.Object)) == false)
					continue;

				Merge(previousInterval, currentInterval);
			}

			intervals = intervals
									.Where(interval => interval.Delete == false)
									.ToArray();
			
			return intervals.Select(interval => interval.Object).ToArray();
		}

		public static PositionPoint[] CreatePositionPoints(PositionDetectionEvent[] positionLogEntries)
		{
			return positionLogEntries.Select(row => row.AsPositionPoint()).ToArray();
		}

		/// <summary>
		/// Buffers consecutive points whose Accuracy exceeds minAccuracy. When an acceptable point
		/// arrives, the buffer is replaced by FixLowAccuracy output between the last kept point and
		/// that point. With accuracies 10, 200, 300 and 15 and a limit of 100, the points 200 and
		/// 300 are rebuilt between the 10 and 15 points.
		/// </summary>
		public static PositionPoint[] FixPositionPoints(PositionPoint[] positionPoints,
														ActivityInterval[] activityIntervals,
														TimeSpan minTimeOnPlace,
														double minAccuracy)
		{
			var result = new List<PositionPoint>();
			var lowAccuracies = new List<PositionPoint>();
			PositionPoint position = null;

			for (var i = 0; i < positionPoints.Length; i++)
			{
				position = positionPoints[i];

				if (position.Accuracy > minAccuracy)
				{
					lowAccuracies.Add(position);
				}
				else
				{
					if (lowAccuracies.Any())
					{
						// minTimeOnPlace is passed on as maxSpan, the gap used when merging still
						// activities.
						var fixedPositions = FixLowAccuracy(lowAccuracies.ToArray(),
															result.LastOrDefault(),
															position,
															activityIntervals,
															positionPoints,
															minTimeOnPlace);
						result.AddRange(fixedPositions);
						lowAccuracies.Clear();
					}

					result.Add(position);
				}
			}

			// For a trailing run, the last input point, itself low-accuracy, serves as the next
			// position. The fill excludes its timestamp, so it is appended once afterwards.
			if (lowAccuracies.Any())
			{
				result.AddRange(
					FixLowAccuracy(lowAccuracies.ToArray(),
								   result.LastOrDefault(),
								   position,
								   activityIntervals,
								   positionPoints,
								   minTimeOnPlace));
				result.Add(position);
				lowAccuracies.Clear();
			}

			return result.ToArray();
		}

		/// <summary>
		/// Rebuilds a low-accuracy run between an anchor and the next point. The result is filtered
		/// to timestamps strictly between previous and next, because the caller adds those boundary
		/// points itself.
		/// </summary>
		static PositionPoint[] FixLowAccuracy(PositionPoint[] lowAccuracies,
											  PositionPoint previousPosition,
											  PositionPoint nextPosition,
											  ActivityInterval[] activityIntervals,
											  PositionPoint[] allPositions,
											  TimeSpan maxSpan)
		{
			var anchorPoint = previousPosition ?? lowAccuracies.First();
			var points = new[] { anchorPoint }
							.Union(lowAccuracies)
							.Union(new[] { nextPosition })
							.ToArray();

			// When anchor and next positions overlap, the whole span is filled directly without
			// consulting activities.
			if (anchorPoint.PositionsOverlaps(nextPosition))
			{
				return GenerateFillData(new PositionInterval(points), null, null, nextPosition)
						.Where(position =>
							(previousPosition == null || previousPosition.Timestamp < position.Timestamp) &&
							nextPosition.Timestamp > position.Timestamp)
						.ToArray();
			}

			var spanInterval = new PositionInterval(points);

			var activities = activityIntervals
								.Where(activity =>
										activity.End >= spanInterval.Start &&
										activity.Start <= spanInterval.End)
								.ToArray();

			// First merge pass: joins an activity with its successor when it is still and a
			// same-type activity, at threshold 16, starts less than maxSpan after it ends.
			activities = FixActivityIntervals.MergeSequentialIntervals(activities,
							(current, next, all) =>
								all.FirstOrDefault(other =>
									TimelineService.selectStillActivity(current) &&
									TimelineService.selectSameActivity(current, other, 16) &&
									other.Start - current.End < maxSpan) != null);

			// Second merge pass: a still activity with confidence of at least 16 lasting over 7
			// minutes stays separate. A following still activity with at least 50 is merged only
			// if it lasts 7 minutes or less. Anything else merges.
			activities = FixActivityIntervals.MergeSequentialIntervals(activities,
							(current, next, all) =>
							{
								if (TimelineService.selectStillActivity(current) &&
									current.MostProbableActivity.Value >= 16 &&
									current.Duration > TimeSpan.FromMinutes(7))
									return false;

								if (TimelineService.selectStillActivity(next) &&
									next.MostProbableActivity.Value >= 50)
									return !(next.Duration > TimeSpan.FromMinutes(7));

								return true;
							});

			// The leading and trailing context windows reach 16 minutes around the span. SkipWhile
			// and TakeWhile require allPositions sorted by time.
			var leadingInterval = new PositionInterval(
									allPositions
										.SkipWhile(position => position.Timestamp < spanInterval.Start.Subtract(TimeSpan.FromMinutes(16)))
										.TakeWhile(position => position.Timestamp <= spanInterval.Start)
										.ToArray());

			var trailingInterval = new PositionInterval(
									allPositions
										.SkipWhile(position => position.Timestamp < spanInterval.End)
										.TakeWhile(position => position.Timestamp <= spanInterval.End.Add(TimeSpan.FromMinutes(16)))
										.ToArray());

			var pointGroups = activities
								.Select(activity =>
								{
									var activityPositions = PositionInterval.CreateIntervalWithSinglePointOrMoreOrNull(
															points
																.Where(position =>
																	position.Timestamp >= activity.Start &&
																	position.Timestamp <= activity.End)
																.ToArray());
									// Only activities that are still with confidence of at least
									// 16 get generated fill data. Others are interpolated.
									var isStill = activity.IsStill() == StillState.True &&
												  activity.MostProbableActivity.Value >= 16;

									return new Tuple<PositionInterval, bool>(activityPositions, isStill);
								})
								.Select((pair, index) =>
									new Tuple<PositionInterval, PositionPoint[]>(
										pair.Item1,
										pair.Item2
											? GenerateFillData(pair.Item1, leadingInterval, trailingInterval, null)
											: null))
								.ToArray();

			// A non-still group interpolates from the previous group's last fill point, or the
			// anchor, to the next group's first fill point, or nextPosition. A neighbour without
			// fill yields null, so InterpolatePoints falls back to the group's own endpoints.
			return pointGroups
					.SelectMany((group, index) =>
						group.Item2 ??
						InterpolatePoints(group.Item1,
										  index > 0
											? pointGroups[index - 1].Item2?.LastOrDefault()
											: anchorPoint,
										  index + 1 < pointGroups.Length
											? pointGroups[index + 1].Item2?.FirstOrDefault()
											: nextPosition))
					.Where(position =>
						(previousPosition == null || previousPosition.Timestamp < position.Timestamp) &&
						nextPosition.Timestamp > position.Timestamp)
					.ToArray();
		}

		/// <summary>
		/// Requires a non-empty middle. A point less than 7 minutes before next is returned
		/// unchanged. If start and the first middle point do not overlap, a halfway point is
		/// returned. Otherwise the point is pinned to start when both speed and merged activities
		/// are still.
		/// </summary>
		private static PositionPoint FixLowAccuracy(PositionPoint positionPoint,
								PositionPoint start,
								PositionPoint[] middle,
								PositionPoint end,
								double minAccuracy,
								ActivityInterval[] allActivities)
		{
			var next = end ?? middle.Last();
			if (next != null && next.Timestamp - positionPoint.Timestamp < TimeSpan.FromMinutes(7))
				return positionPoint;

			var first = middle.First();
			if (!start.PositionsOverlaps(first))
				return PositionPointHelper.CalculateHalfwayPoint(start, first, positionPoint.Timestamp, null);

			var interval = new PositionInterval(new[] { start, positionPoint }.Union(middle).ToArray());
			var activities = allActivities
								.Where(activity =>
										activity.End >= interval.Start &&
										activity.Start <= interval.End)
								.Select(activity => activity.GetProbableActivitiesWithDuration())
								.DefaultIfEmpty(null)
								.Aggregate((current, other) =>
										current == null ? null : current.MergeProbableActivities(other))
								.ProbableActivities;

			if (interval.Speed.IsStill() == StillState.True &&
				activities.IsStill() == StillState.True)
				return new PositionPoint(positionPoint.Timestamp, start.Location, start.Accuracy);

			return PositionPointHelper.CalculateHalfwayPoint(start, next, positionPoint.Timestamp, 50);
		}

		/// <summary>
		/// The reference is first unless first's movement state is Unknown, in which case second is
		/// used. The pair is equivalent when merging them keeps the reference's state.
		/// </summary>
		internal static bool AreEquivalentIntervals(PositionInterval first, PositionInterval second)
		{
			var reference = first.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) != MovingInHorizontal.Unknown
								? first
								: second;

			return reference.IsMovingInHorizontal(TimeSpan.FromMinutes(7)) ==
				   Merge(first, second).IsMovingInHorizontal(TimeSpan.FromMinutes(7));
		}

		/// <summary>
		/// Linearly interpolates latitude and longitude by elapsed time between start and end,
		/// keeping each point's timestamp and using the worse of the two accuracies. With start at
		/// 0 s and lat 10, end at 100 s and lat 20, a point at 25 s gets ratio 0.25 and lat 12.5.
		/// </summary>
		internal static PositionPoint[] InterpolatePoints(PositionInterval onPlaceInterval,
														PositionPoint startPositionPoint,
														PositionPoint endPositionPoint)
		{
			if (onPlaceInterval == null)
				return new PositionPoint[] { };

			var start = startPositionPoint ?? onPlaceInterval.StartPoint;
			var end = endPositionPoint ?? onPlaceInterval.EndPoint;
			var duration = (end.Timestamp - start.Timestamp).TotalSeconds;

			return onPlaceInterval.Points
				.Except(new[] { end, start })
				.Select(position =>
				{
					var ratio = (position.Timestamp - start.Timestamp).TotalSeconds / duration;

					return new PositionPoint(
						position.Timestamp,
						new GeoPoint(start.Location.Lat + (end.Location.Lat - start.Location.Lat) * ratio,
									 start.Location.Lon + (end.Location.Lon - start.Location.Lon) * ratio),
						Math.Max(end.Accuracy, start.Accuracy)
					);
				})
				.ToArray();
		}
	}
}
