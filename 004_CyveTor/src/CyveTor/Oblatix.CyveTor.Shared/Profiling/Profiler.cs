namespace Oblatix.CyveTor.Shared.Profiling
{
    using System;
    using System.Diagnostics;

    using Oblatix.CyveTor.Shared.Logging;

    public enum ProfilerId
    {
        ServerSync
    }

    /// <summary>
    /// Times a piece of work; the time is logged when the task is disposed.
    /// </summary>
    public static class Profiler
    {
        public static IDisposable Task(string name, object context)
        {
            var stopwatch = Stopwatch.StartNew();
            return new Disposable(() => ApplicationLog.WriteDebug($"Profiler: {name} took {stopwatch.ElapsedMilliseconds} ms"));
        }

        public static IDisposable NewTask(ProfilerId id, object context = null) => Task(id.ToString(), context);
    }
}
