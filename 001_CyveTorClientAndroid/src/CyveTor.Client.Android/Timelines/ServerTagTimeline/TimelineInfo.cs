/*
 * Pairs a timeline's change-log schema with its timeline and publish keys, all set once by the
 * constructor and read-only from outside.
 */
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class TimelineInfo
    {
        public ChangeLogSchema Schema
        {
            get;
            private set;
        }

        public string TimelineKey
        {
            get;
            private set;
        }

        public string PublishKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Arguments are stored without checks.
        /// </summary>
        public TimelineInfo(ChangeLogSchema schema, string timelineKey, string publishKey)
        {
            Schema = schema;
            TimelineKey = timelineKey;
            PublishKey = publishKey;
        }
    }
}
