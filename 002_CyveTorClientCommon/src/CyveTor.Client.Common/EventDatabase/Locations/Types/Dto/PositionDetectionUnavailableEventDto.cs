/*
 * Event record holding only its timestamp; when stored, its type name alone tells readers which
 * kind of event it was.
 */
using System;

namespace CyveTor.Client.Common.EventDatabase.Locations.Types.Dto
{
    public class PositionDetectionUnavailableEventDto : ILocationEventDatabaseEntry
    {
        private readonly DateTime utcTimestamp;

        public DateTime UtcTimestamp => utcTimestamp;

        public PositionDetectionUnavailableEventDto(DateTime utcTimestamp)
        {
            this.utcTimestamp = utcTimestamp;
        }
    }
}
