namespace CyveTor.Shared.Android.Monitors
{
    using System;

    using Oblatix.CyveTor.Shared;
    using Oblatix.CyveTor.Shared.Monitors;

    /// <summary>
    /// Monitors various pieces of software and hardware to notify client code when changes are detected.
    /// </summary>
    public class AndroidSystemEventMonitor : IDisposable
    {
        /// <summary>
        /// The injected observers receive every event the monitors publish. The monitors themselves
        /// are created and owned by this class.
        /// </summary>
        private readonly IObserver<ScreenUsageChanged> _screenUsageChangedObserver;
        private readonly IObserver<ScreenLockedStateChanged> _screenLockedChangedObserver;
        private readonly IObserver<ConnectionStatusChanged> _connectionStatusChangedObserver;

        private readonly IDisposable _screenUsageDisposable;
        private readonly IDisposable _connectionStatusDisposable;
        private readonly IDisposable _screenLockedDisposable;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidSystemEventMonitor"/> class.
        /// </summary>
        /// <param name="screenUsageChangedObserver">Screen usage property.</param>
        /// <param name="screenLockedChangedObserver">Screen locked property.</param>
        /// <param name="connectionStatusChangedObserver">Connection status property.</param>
        public AndroidSystemEventMonitor(IObserver<ScreenUsageChanged> screenUsageChangedObserver, IObserver<ScreenLockedStateChanged> screenLockedChangedObserver, IObserver<ConnectionStatusChanged> connectionStatusChangedObserver)
        {
            _screenUsageChangedObserver = screenUsageChangedObserver;
            _screenLockedChangedObserver = screenLockedChangedObserver;
            _connectionStatusChangedObserver = connectionStatusChangedObserver;

            // These monitors are constructed here rather than injected, so this class is
            // responsible for disposing them.
            ScreenUsageMonitor = new ScreenUsageMonitor();
            ConnectionStatusMonitor = new ConnectionStatusMonitor();

            // Subscriptions exist before StartListening because the subjects do not replay. The
            // initial state that ScreenUsageMonitor publishes on start is forwarded only because
            // of this.
            _screenUsageDisposable = ScreenUsageMonitor.ObserveScreenUsage().SafeSubscribe(OnScreenUsageChangedEvent);
            _screenLockedDisposable = ScreenUsageMonitor.ObserveLockedState().SafeSubscribe(OnScreenLockedChangedEvent);

            // ConnectionStatusMonitor publishes only on later changes, never an initial value.
            _connectionStatusDisposable = ConnectionStatusMonitor.Observe().SafeSubscribe(OnConnectionStatusChangedEvent);
        }

        /// <summary>
        /// Gets ScreenUsageMonitor instance.
        /// </summary>
        public ScreenUsageMonitor ScreenUsageMonitor { get; }

        /// <summary>
        /// Gets ConnectionStatusMonitor instance.
        /// </summary>
        public ConnectionStatusMonitor ConnectionStatusMonitor { get; }

        /// <summary>
        /// Starts to listen to system and application events.
        /// </summary>
        public void StartListening()
        {
            // Screen first, then connection. Each monitor ignores a repeated start while its
            // receiver is registered.
            ScreenUsageMonitor.StartListening();
            ConnectionStatusMonitor.StartListening();
        }

        /// <summary>
        /// Stops listening events.
        /// </summary>
        public void StopListening()
        {
            ScreenUsageMonitor.StopListening();
            ConnectionStatusMonitor.StopListening();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Forwarding stops before the monitors are disposed, so nothing reaches the observers
            // while the receivers unregister.
            _screenUsageDisposable.Dispose();
            _screenLockedDisposable.Dispose();
            _connectionStatusDisposable.Dispose();

            ConnectionStatusMonitor.Dispose();
            ScreenUsageMonitor.Dispose();
        }

        /// <summary>
        /// Each handler runs the shared hook first, then passes the same event object to the
        /// injected observer.
        /// </summary>
        private void OnScreenUsageChangedEvent(ScreenUsageChanged @event)
        {
            OnMonitoringEvent(@event);
            _screenUsageChangedObserver.OnNext(@event);
        }

        private void OnScreenLockedChangedEvent(ScreenLockedStateChanged @event)
        {
            OnMonitoringEvent(@event);
            _screenLockedChangedObserver.OnNext(@event);
        }

        private void OnConnectionStatusChangedEvent(ConnectionStatusChanged @event)
        {
            OnMonitoringEvent(@event);
            _connectionStatusChangedObserver.OnNext(@event);
        }

        private void OnMonitoringEvent<T>(T monitoringEvent)
        {
        }
    }
}
