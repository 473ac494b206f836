/*
 * Filters position points by accuracy and keeps their order. Points with Accuracy below 200 are
 * kept and act as anchors. Less accurate points wait in a buffer and survive only if they lie
 * nearer the previous anchor than the next accurate point does. Buffered points left at the end
 * are all kept.
 */
using System.Collections.Generic;
using CyveTor.Places.Models;

namespace CyveTor.Places.Paths {
    public class PathService {
        public static PositionDetectionEvent[] RemoveOutliersWithLowAccuracy(PositionDetectionEvent[] points) {
            List<PositionDetectionEvent> newPoints = new List<PositionDetectionEvent>();
            List<PositionDetectionEvent> buffer = new List<PositionDetectionEvent>();
            // Reading points[0] throws IndexOutOfRangeException on an empty array. The first
            // anchor is this point even when its accuracy is low.
            PositionDetectionEvent firstPoint = points[0];
            for (int i = 0; i < points.Length; i += 1) {
                if (points[i].Accuracy < 200) {
                    foreach (PositionDetectionEvent point in buffer) {
                        if (point.Location.DistanceTo(firstPoint.Location)
                             < points[i].Location.DistanceTo(firstPoint.Location)) {
                            newPoints.Add(point);
                        }
                    }

                    buffer.Clear();
                    firstPoint = points[i];
                    newPoints.Add(points[i]);
                }
                else {
                    // store point with low accuracy in buffer
                    buffer.Add(points[i]);
                }
            }

            newPoints.AddRange(buffer);
            return newPoints.ToArray();
        }
    }
}
