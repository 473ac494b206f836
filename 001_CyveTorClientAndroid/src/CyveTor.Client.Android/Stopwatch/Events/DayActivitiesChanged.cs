/*
 * Event payload carrying the new activities of a day and their time range, typed by activity
 * entity.
 */
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Stopwatch.Events
{
    public class DayActivitiesChanged<T>
        where T : IActivityEntity
    {
        public EntityResultInterval<T> NewValues { get; set; }

        public DayActivitiesChanged(EntityResultInterval<T> newValues)
        {
            NewValues = newValues;
        }
    }
}
