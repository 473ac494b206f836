/*
 * Represents a stay at one place on the timeline, made of a center detection, its raw points and a
 * start and end time. The bounds that Contains checks are derived from the center's location in
 * the constructor, so the With methods build a new instance rather than editing this one, and each
 * copies KnownPlace across. Log renders the time span in UTC or local time.
 */
using System;
using System.Linq;
using CyveTor.Places.DebugLogging;

namespace CyveTor.Places.Models
{
    public class TimelinePlace : ITimelinePart, ILog
    {
        public PositionDetectionEvent CenterPoint { get; private set; }

        /// <summary>
        /// Raw points. Since places are supposed to be relatively small, this is OK and we dont need to
        /// do any fancy optimalisation on this
        /// </summary>
        public PositionDetectionEvent[] Points { get; private set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public TimeSpan Duration
        {
            // Negative when End precedes Start; nothing here enforces the order.
            get { return this.End - this.Start; }
        }

        public IKnownPlace KnownPlace { get; internal set; }

        public TimelinePlace(PositionDetectionEvent centerPoint, PositionDetectionEvent[] neighbours, DateTime start, DateTime end)
        {
            this.CenterPoint = centerPoint;
            this.Points = neighbours;
            this.Start = start;
            this.End = end;
            // Bounds are only computed when a center point is given.
            if (centerPoint != null)
                this._bounds = GeoRect.GetBoundsFromPoint(this.CenterPoint.Location);
        }

        public string Log(bool useUtcTime)
        {
            return
                "[" +
                (useUtcTime ? Start.FormatLogDateTimeString() : Start.ToLocalTime().FormatLogDateTimeString()) +
                " - " +
                (useUtcTime ? End.FormatLogDateTimeString() : End.ToLocalTime().FormatLogDateTimeString()) +
                "]";
        }

        public string LogShort(bool useUtcTime) { return Log(useUtcTime); }

        private GeoRect _bounds;

        internal bool Contains(GeoPoint point)
        {
            return _bounds.Contains(point);
        }

        public ITimelinePart WithEndTime(DateTime end)
        {
            // Only the end changes; the center, points and KnownPlace carry over.
            return new TimelinePlace(CenterPoint, Points, Start, end)
            {
                KnownPlace = this.KnownPlace
            };
        }


        public ITimelinePart WithStartTime(DateTime start)
        {
            return new TimelinePlace(CenterPoint, Points, start, End)
            {
                KnownPlace = this.KnownPlace
            };
        }


        public ITimelinePart WithPoints(PositionDetectionEvent[] points)
        {
            // The point with the smallest Accuracy value becomes the new center, which also resets
            // the bounds; an empty array makes First throw.
            var first = points.OrderBy(p => p.Accuracy).First();

            return new TimelinePlace(first, points, Start, End)
            {
                KnownPlace = this.KnownPlace
            };
        }
    }
}
