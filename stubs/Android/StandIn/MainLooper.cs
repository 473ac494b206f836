// Stand-in for the app's main thread and its Looper: what is posted to it runs there, one at a time. An exception that
// escapes a callback is offered to the app's handlers (AndroidEnvironment.UnhandledExceptionRaiser), as Android does;
// when none handles it, Android would end the app, and this logs it as the fatal exception.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.StandIn
{
    public sealed class MainLooper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State, ManualResetEventSlim Done)> queue =
            new BlockingCollection<(SendOrPostCallback, object, ManualResetEventSlim)>();
        readonly Thread thread;

        internal MainLooper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
            {
                Run(d, state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                queue.Add((d, state, done));
                done.Wait();
            }
        }

        /// <summary>Runs the action on the main thread and returns once it has run.</summary>
        public void Run(Action action) => Send(_ => action(), null);

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var item in queue.GetConsumingEnumerable())
            {
                Run(item.Callback, item.State);
                item.Done?.Set();
            }
        }

        static void Run(SendOrPostCallback callback, object state)
        {
            try
            {
                callback(state);
            }
            catch (Exception exception)
            {
                if (!Android.Runtime.AndroidEnvironment.Raise(exception))
                    Device.Log("E/AndroidRuntime: FATAL EXCEPTION: main " + exception);
            }
        }
    }
}
