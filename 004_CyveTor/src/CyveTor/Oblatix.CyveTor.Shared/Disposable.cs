namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Threading;

    /// <summary>
    /// Runs an action once, when disposed.
    /// </summary>
    public class Disposable : IDisposable
    {
        private Action _onDispose;

        public Disposable(Action onDispose)
        {
            _onDispose = onDispose;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _onDispose, null)?.Invoke();
        }
    }
}
