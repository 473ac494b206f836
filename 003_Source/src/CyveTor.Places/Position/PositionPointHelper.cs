/*
 * Computes path distances over position fixes that have an accuracy radius. Two fixes overlap when
 * their distance is less than the sum of their accuracies. GetDisjointPositions uses that test to
 * drop fixes that do not add distinct movement, and CalculatePathDistance then sums the distances
 * between consecutive kept fixes. It also builds a midpoint between two fixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
    public static class PositionPointHelper
    {
        /// <summary>
        /// Returns null for an empty array, and the accuracy of a lone fix as its distance, so one
        /// uncertain fix still counts as some movement.
        /// </summary>
        public static double? CalculatePathDistanceFromInaccuratePositions(PositionPoint[] positions)
        {
            if (!positions.Any())
            {
                return null;
            }

            if (positions.Length == 1)
            {
                return positions.Single().Accuracy;
            }

            // With two or more points the first and last are always kept before summing.
            var expandedPositions = GetDisjointPositions(positions);
            return CalculatePathDistance(expandedPositions);
        }

        /// <summary>
        /// Keeps the first and last points and, between them, only the points that do not overlap
        /// the last kept point.
        /// </summary>
        public static PositionPoint[] GetDisjointPositions(PositionPoint[] positions)
        {
            var result = new List<PositionPoint>();

            PositionPoint startPoint = positions.First();
            PositionPoint endPoint = positions.Last();
            var previousPoint = startPoint;
            result.Add(startPoint);
            // Interior points only; for example with A, B, C, D, if B overlaps A it is skipped and
            // C is compared against A, not B.
            for (var i = 1; i < positions.Length - 1; i++)
            {
                var currentEndPoint = positions[i];
                if (previousPoint.PositionsOverlaps(currentEndPoint))
                {
                    continue;
                }

                result.Add(currentEndPoint);
                previousPoint = currentEndPoint;
            }

            result.Add(endPoint);
            var resultArray = result.ToArray();
            // Reversing lets SkipWhile remove points from the tail that do not overlap endPoint,
            // then the second Reverse restores the original order.
            return resultArray.Reverse().SkipWhile(p => !endPoint.PositionsOverlaps(p)).Reverse().ToArray();
        }

        /// <summary>
        /// Returns 0 for an empty or single-point array, since a distance is only added once a
        /// previous point exists.
        /// </summary>
        public static double CalculatePathDistance(PositionPoint[] positions)
        {
            PositionPoint previousPoint = null;
            var result = 0d;
            foreach (var point in positions)
            {
                if (previousPoint != null)
                {
                    result += point.Location.DistanceTo(previousPoint.Location);
                }

                previousPoint = point;
            }

            return result;
        }

        public static bool PositionsOverlaps(this PositionPoint position1, PositionPoint position2)
        {
            // The test is strict, so a distance of 30 with accuracies 10 and 20 gives 30 < 30,
            // which is false, and the points do not overlap.
            return position1.Location.DistanceTo(position2.Location) < position1.Accuracy + position2.Accuracy;
        }

        public static PositionPoint CalculateHalfwayPoint(
            PositionPoint position1,
            PositionPoint position2,
            DateTime? halfwayTimestamp = null,
            double? halfwayAccuracy = null
        )
        {
            // The default timestamp is the midpoint, and integer division truncates an odd tick
            // count.
            var timestamp = halfwayTimestamp ?? position1.Timestamp + TimeSpan.FromTicks((position2.Timestamp - position1.Timestamp).Ticks / 2);

            // Takes the plain average of latitudes and longitudes.
            var location = new GeoPoint(
                (position1.Location.Lat + position2.Location.Lat) / 2d,
                (position1.Location.Lon + position2.Location.Lon) / 2d
            );

            return new PositionPoint(
                timestamp,
                location,
                halfwayAccuracy ?? Math.Max(position1.Accuracy, position2.Accuracy)
            );
        }
    }
}
