namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchState
    {
        public StopwatchInstance RunningStopwatch { get; private set; }

        public void UpdateRunningStopwatch(StopwatchInstance stopwatchInstance)
        {
            this.RunningStopwatch = stopwatchInstance;
        }
    }
}
