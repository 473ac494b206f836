namespace CyveTor.Client.Android.Stopwatch
{
    /// <summary>
    /// Read-only view: consumers cannot change stopwatch state through this interface.
    /// </summary>
    public interface IStopwatchSubjectEvent
    {
        StopwatchContext Context { get; }
        string Color { get; }
        bool IsActive { get; }
    }
}
