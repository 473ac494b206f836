namespace CyveTor.Client.Android.Monitors
{
    /// <summary>
    /// A request to start or stop the stopwatch, received by intent.
    /// </summary>
    public interface IStopwatchRequest
    {
    }
}
