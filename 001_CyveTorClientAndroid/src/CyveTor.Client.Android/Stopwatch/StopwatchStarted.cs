/*
 * Stopwatch event for a start, carrying the stopwatch context and a color string. The client-state
 * scheduler matches this type to restart its periodic synchronization timer.
 */
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchStarted : IStopwatchSubjectEvent
    {
        private readonly StopwatchContext _context;
        private readonly bool _isActive;
        private readonly string _color;

        public StopwatchContext Context
        {
            get { return _context; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public string Color
        {
            get { return _color; }
        }

        public StopwatchStarted(StopwatchContext context, string color)
        {
            _context = context;
            _color = color;
            // IsActive is always true for this event, because the constructor takes no flag.
            _isActive = true;
        }
    }
}
