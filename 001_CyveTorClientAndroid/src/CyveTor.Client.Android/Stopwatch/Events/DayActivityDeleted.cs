/*
 * Event payload naming one deleted activity entity, fixed at construction and exposed read-only.
 */
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Stopwatch.Events
{
    public class DayActivityDeleted<T>
        where T : IActivityEntity
    {
        private readonly T _activity;

        public T Activity
        {
            get { return _activity; }
        }

        public DayActivityDeleted(T activity)
        {
            _activity = activity;
        }
    }
}
