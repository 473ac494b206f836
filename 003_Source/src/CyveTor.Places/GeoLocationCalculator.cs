using CyveTor.Places.Models;

namespace CyveTor.Places
{
    public static class GeoLocationCalculator
    {
        /// <summary>
        /// Metres per second from one detection to the next.
        /// </summary>
        public static double GetVelocityInMetersPerSecond(PositionDetectionEvent from, PositionDetectionEvent to)
        {
            return from.Location.DistanceTo(to.Location) / (to.UtcTimestamp - from.UtcTimestamp).TotalSeconds;
        }
    }
}
