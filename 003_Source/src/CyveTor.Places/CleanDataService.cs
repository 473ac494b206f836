using CyveTor.Places.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Places
{
    public class CleanDataService
    {
        const int MaximalVelocity = 400;

        public static ILocationEvent[] CleanData(ILocationEvent[] events)
        {
            var positionEvents = events.OfType<PositionDetectionEvent>().ToArray();
            var activityEvents = events.OfType<ActivityDetectionEvent>().ToArray();

            var outlierPoints = GetOutliers(positionEvents);
            var tiltingActivities = GetTiltingActivities(activityEvents);

            var filteredEvents = events
                .Except(outlierPoints)
                .Except(tiltingActivities)
                .OrderBy(l => l.UtcTimestamp)
                ;

            return filteredEvents.ToArray();
        }

        public static ActivityDetectionEvent[] GetTiltingActivities(ActivityDetectionEvent[] events)
        {
            return events.Where(m => m.ProbableActivities?.FirstOrDefault()?.ActivityType == ActivityType.Tilting).ToArray();
        }

        static PositionDetectionEvent[] RemoveOutliers(PositionDetectionEvent[] ev)
        {
            return ev.Where(m => m.Accuracy < MaximalVelocity).ToArray();
        }

        static PositionDetectionEvent[] RemoveMultipliedPoints(PositionDetectionEvent[] events)
        {
            if (events.Length == 0)
                return events;

            var keptEvents = new List<PositionDetectionEvent>();
            PositionDetectionEvent lastEvent = events[0];
            keptEvents.Add(lastEvent);
            for (int i = 1; i < events.Length; i++)
            {
                if (events[i].Location.Equals(lastEvent.Location))
                {
                    continue;
                }
                lastEvent = events[i];
                keptEvents.Add(lastEvent);
            }
            return keptEvents.ToArray();
        }

        public static PositionDetectionEvent[] RemoveOutliersByAngle(PositionDetectionEvent[] points)
        {
            return points.Except(GetOutliersByAngle(points)).ToArray();
        }

        public static PositionDetectionEvent[] GetOutliersByAngle(PositionDetectionEvent[] points)
        {
            List<PositionDetectionEvent> outliers = new List<PositionDetectionEvent>();
            for (int i = 1; i < points.Length - 1; i++)
            {
                var angle = Math.Abs(AngleFinder.FindAngle(points[i].Location, points[i - 1].Location, points[i + 1].Location));
                if (angle >= Math.PI / 2)
                    continue;
                outliers.Add(points[i]);
            }
            return outliers.ToArray();
        }

        public static PositionDetectionEvent[] GetOutliers(PositionDetectionEvent[] points)
        {
            List<PositionDetectionEvent> outliers = new List<PositionDetectionEvent>();
            for (int i = 1; i < points.Length - 1; i++)
            {
                var angle = AngleFinder.FindAngle(points[i].Location, points[i - 1].Location, points[i + 1].Location);
                if (angle >= Math.PI / 2)
                    continue;

                var currentDistance = points[i].Location.DistanceTo(points[i - 1].Location);
                var nextDistance = points[i].Location.DistanceTo(points[i + 1].Location);
                var betweenPointDistance = points[i - 1].Location.DistanceTo(points[i + 1].Location);

                if (currentDistance > 100 && nextDistance > 100
                    && betweenPointDistance * Math.Sqrt(2) < currentDistance
                    && betweenPointDistance * Math.Sqrt(2) < nextDistance)
                {
                    outliers.Add(points[i]);
                }
            }
            return outliers.ToArray();
        }


        public static Velocitiy[] GetVelocitiesBetweenPoints(PositionDetectionEvent[] points)
        {
            List<Velocitiy> velocities = new List<Velocitiy>();
            for (int i = 0; i < points.Length - 1; i++)
            {
                velocities.Add(new Velocitiy()
                {
                    Velocity = GeoLocationCalculator.GetVelocityInMetersPerSecond(points[i], points[i + 1]),
                    Seconds = (int)(points[i + 1].UtcTimestamp - points[i].UtcTimestamp).TotalSeconds
                });
            }
            return velocities.ToArray();
        }
    }
}
