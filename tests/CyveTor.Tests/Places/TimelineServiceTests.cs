using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Places;
using CyveTor.Places.Models;
using CyveTor.Places.Position;
using Xunit;

namespace CyveTor.Tests.Places
{
    public class TimelineServiceTests
    {
        static readonly DateTime Morning = new DateTime(2026, 12, 1, 7, 0, 0, DateTimeKind.Utc);
        static readonly GeoPoint Home = new GeoPoint(46.0500, 14.5000);
        static readonly GeoPoint Office = new GeoPoint(46.0500, 14.5200);

        readonly List<ILocationEvent> events = new List<ILocationEvent>();
        readonly Random jitter = new Random(1);

        void Stay(GeoPoint place, int fromMinute, int toMinute)
        {
            for (var minute = fromMinute; minute < toMinute; minute += 2)
            {
                var location = new GeoPoint(place.Lat + (jitter.NextDouble() - 0.5) * 0.0001, place.Lon + (jitter.NextDouble() - 0.5) * 0.0001);
                events.Add(new PositionDetectionEvent(Morning.AddMinutes(minute), location, 15));
                events.Add(new ActivityDetectionEvent(Morning.AddMinutes(minute).AddSeconds(30), new[] { Tuple.Create("Still", 95) }));
            }
        }

        void Walk(GeoPoint from, GeoPoint to, int fromMinute, int toMinute)
        {
            for (var minute = fromMinute; minute < toMinute; minute++)
            {
                var share = (double)(minute - fromMinute) / (toMinute - fromMinute);
                var location = new GeoPoint(from.Lat + (to.Lat - from.Lat) * share, from.Lon + (to.Lon - from.Lon) * share);
                events.Add(new PositionDetectionEvent(Morning.AddMinutes(minute), location, 10));
                events.Add(new ActivityDetectionEvent(Morning.AddMinutes(minute).AddSeconds(30), new[] { Tuple.Create("Walking", 85), Tuple.Create("Still", 10) }));
            }
        }

        ITimelinePart[] Morning3Hours(params KnownPlace[] knownPlaces)
        {
            Stay(Home, 0, 60);
            Walk(Home, Office, 60, 80);
            Stay(Office, 80, 180);
            return TimelineService.GetTimeline(events.ToArray(), knownPlaces, 50, null, 500);
        }

        [Fact]
        public void AStayWithASpikeAWalkAndAStayNearAKnownPlaceBecomePlacePathPlace()
        {
            events.Add(new PositionDetectionEvent(Morning.AddMinutes(21), new GeoPoint(Home.Lat + 0.005, Home.Lon), 15));
            var besideTheOffice = new GeoPoint(Office.Lat, Office.Lon - 0.0005); // 39 m west: the stay is within its radius, east of its point

            var parts = Morning3Hours(new KnownPlace("beside", new[] { GeoRect.GetBoundsFromPoint(besideTheOffice) }));

            Assert.Equal(3, parts.Length);
            var home = Assert.IsType<TimelinePlace>(parts[0]);
            var walk = Assert.IsType<TimelinePath>(parts[1]);
            var office = Assert.IsType<TimelinePlace>(parts[2]);
            Assert.InRange(home.Start, Morning, Morning.AddMinutes(1));
            Assert.InRange(home.End, Morning.AddMinutes(55), Morning.AddMinutes(62));
            Assert.Null(home.KnownPlace);
            Assert.All(home.Points, point => Assert.True(point.Location.DistanceTo(Home) < 20));
            Assert.Equal(ActivityType.Walking, walk.ActivityType);
            Assert.Equal(home.End, walk.Start);
            Assert.Equal(walk.End, office.Start);
            Assert.InRange(office.Start, Morning.AddMinutes(78), Morning.AddMinutes(82));
            Assert.InRange(office.End, Morning.AddMinutes(175), Morning.AddMinutes(180));
            Assert.Equal("beside", office.KnownPlace.Key);
            Assert.True(office.CenterPoint.Location.DistanceTo(Office) < 10);
        }

        [Fact]
        public void LowAccuracyFixesDuringAStayAreFilledInAtThePlace()
        {
            Stay(Home, 0, 60);
            for (var minute = 20; minute < 40; minute += 2)
            {
                events.RemoveAll(e => e is PositionDetectionEvent p && p.UtcTimestamp == Morning.AddMinutes(minute));
                events.Add(new PositionDetectionEvent(Morning.AddMinutes(minute), new GeoPoint(46.06, 14.53), 900));
            }

            var home = Assert.IsType<TimelinePlace>(Assert.Single(TimelineService.GetTimeline(events.ToArray(), new KnownPlace[0], 50, null, 500)));

            Assert.Equal(10, home.Points.Count(point => point.UtcTimestamp >= Morning.AddMinutes(20) && point.UtcTimestamp < Morning.AddMinutes(40)));
            Assert.All(home.Points, point => Assert.True(point.Accuracy <= 15 && point.Location.DistanceTo(Home) < 20));

            var endingInaccurate = new[] { 15, 15, 900, 900 }.Select((accuracy, minute) => new PositionPoint(Morning.AddMinutes(minute), Home, accuracy)).ToArray();
            Assert.Equal(endingInaccurate.Select(p => p.Timestamp), FixPositionIntervals.FixPositionPoints(endingInaccurate, new ActivityInterval[0], TimeSpan.FromMinutes(7), 500).Select(p => p.Timestamp));
        }

        [Fact]
        public void ASlowDriftAndAWalkTheSensorsCannotNameStillGiveATimeline()
        {
            var drifted = new GeoPoint(Home.Lat + 0.0015, Home.Lon); // 167 m north
            Stay(Home, 0, 30);
            for (var minute = 30; minute < 270; minute += 2)
                events.Add(new PositionDetectionEvent(Morning.AddMinutes(minute), new GeoPoint(Home.Lat + 0.0015 * (minute - 30) / 240, Home.Lon), 10));
            Stay(drifted, 270, 300);
            Assert.IsType<TimelinePlace>(Assert.Single(TimelineService.GetTimeline(events.ToArray(), new KnownPlace[0], 50, null, 500)));

            events.Clear();
            Stay(Home, 0, 60);
            for (var minute = 60; minute < 80; minute++)
            {
                events.Add(new PositionDetectionEvent(Morning.AddMinutes(minute), new GeoPoint(Home.Lat, Home.Lon + (Office.Lon - Home.Lon) * (minute - 60) / 20), 10));
                events.Add(new ActivityDetectionEvent(Morning.AddMinutes(minute).AddSeconds(30), new[] { Tuple.Create("Unknown", 85), Tuple.Create("Still", 10) }));
            }
            Stay(Office, 80, 140);
            Assert.NotEmpty(TimelineService.GetTimeline(events.ToArray(), new KnownPlace[0], 50, null, 500));
        }
    }
}
