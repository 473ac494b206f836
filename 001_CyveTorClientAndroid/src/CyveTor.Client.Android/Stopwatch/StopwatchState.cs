/*
 * Holds the current stopwatch instance, which stays null until UpdateRunningStopwatch first
 * replaces it.
 */
namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchState
    {
        public StopwatchInstance CurrentStopwatchInstance { get; private set; }

        public void UpdateRunningStopwatch(StopwatchInstance stopwatchInstance)
        {
            this.CurrentStopwatchInstance = stopwatchInstance;
        }
    }
}
