/*
 * Record of one position event with a UTC timestamp and three doubles for latitude, longitude and
 * accuracy, set once in the constructor and read through properties.
 */
using System;

namespace CyveTor.Client.Common.EventDatabase.Locations.Types.Dto
{
    public class PositionDetectionEventDto : ILocationEventDatabaseEntry
    {
        private readonly DateTime utcTimestamp;
        private readonly double lat;
        private readonly double lon;
        private readonly double accuracy;

        public DateTime UtcTimestamp => utcTimestamp;
        public double Lat => lat;
        public double Lon => lon;
        public double Accuracy => accuracy;

        /// <summary>
        /// Values are stored as passed, without range checks.
        /// </summary>
        public PositionDetectionEventDto(DateTime utcTimestamp, double lat, double lon, double accuracy)
        {
            this.utcTimestamp = utcTimestamp;
            this.lat = lat;
            this.lon = lon;
            this.accuracy = accuracy;
        }
    }
}
