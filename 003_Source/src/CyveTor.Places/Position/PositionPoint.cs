/*
 * Holds one immutable position fix: a timestamp, a GeoPoint and an accuracy value. Equality and
 * hashing are based on all three fields, and the log methods format the fix as text.
 */
using System;
using CyveTor.Places.DebugLogging;
using CyveTor.Places.Models;

namespace CyveTor.Places.Position
{
    public class PositionPoint : ILog
    {
        private readonly DateTime timestamp;
        private readonly GeoPoint location;
        private readonly double accuracy;

        public DateTime Timestamp => timestamp;

        public GeoPoint Location => location;

        public double Accuracy => accuracy;

        public PositionPoint(DateTime timestamp, GeoPoint location, double accuracy)
        {
            this.timestamp = timestamp;
            this.location = location;
            this.accuracy = accuracy;
        }

        /// <summary>
        /// Returns a new point and keeps the original timestamp, since the fields are readonly.
        /// </summary>
        public PositionPoint WithUpdatedLocation(GeoPoint location, double accuracy)
        {
            return new PositionPoint(Timestamp, location, accuracy);
        }

        /// <summary>
        /// Compares Location through the static object.Equals, which also handles a null Location
        /// on either side.
        /// </summary>
        protected bool Equals(PositionPoint other)
        {
            return Timestamp.Equals(other.Timestamp)
                   && Equals(Location, other.Location)
                   && Accuracy.Equals(other.Accuracy);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // PositionPoint.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PositionPoint)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the three field hashes with the multiplier 397 and XOR, treating a null
            // Location as 0, so that equal points get equal hashes.
            return ((Timestamp.GetHashCode() * 397) ^ (Location != null ? Location.GetHashCode() : 0)) * 397 ^ Accuracy.GetHashCode();
        }

        public string Log(bool useUtcTime)
        {
            return $"time: {(useUtcTime ? Timestamp.ToString("yyyy/MM/dd HH:mm:ss") : Timestamp.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss"))}, location: {Location.ToString()}, accuracy: {Accuracy}";
        }

        public string LogShort(bool useUtcTime)
        {
            // A point has no shorter form, so this returns the full Log text.
            return Log(useUtcTime);
        }
    }
}
