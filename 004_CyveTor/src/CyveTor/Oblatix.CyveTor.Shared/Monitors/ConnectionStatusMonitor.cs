/*
 * Classifies the device connection as Wifi, Data or Disconnected, and emits
 * ConnectionStatusChanged only when that classification changes. StartListening registers a
 * BaseBroadcastReceiver for connectivity broadcasts and seeds the cached status. Each broadcast is
 * then classified from its networkInfo extra and compared with the cache. When not listening,
 * every read of Status queries the system instead of using the cache. StopListening and Dispose
 * unregister the receiver, and a null-receiver check makes repeated calls do nothing.
 */
namespace Oblatix.CyveTor.Shared.Monitors
{
    using System;
    using System.Reactive.Subjects;

    using Android.App;
    using Android.Content;
    using Android.Net;

    using global::Oblatix.CyveTor.Shared.Logging;

    /// <summary>
    /// Connection status monitor implementation.
    /// </summary>
    public class ConnectionStatusMonitor : IDisposable
    {
        private readonly Subject<ConnectionStatusChanged> _connectionStatusChangedSubject = new Subject<ConnectionStatusChanged>();
        private BaseBroadcastReceiver _broadcastReceiver;
        private IDisposable _broadcastEventSubscription;
        /// <summary>
        /// Decides whether Status returns the cached value or queries the system live.
        /// </summary>
        private bool _listening;
        private ConnectionStatus _status;

        /// <summary>
        /// Gets observable that produce connection status events.
        /// </summary>
        /// <returns>Observable that produce connection status events.</returns>
        public IObservable<ConnectionStatusChanged> Observe()
        {
            return _connectionStatusChangedSubject;
        }

        /// <summary>
        /// Gets or sets connection status.
        /// </summary>
        public ConnectionStatus Status
        {
            get
            {
                // Outside the listening window nothing updates the cache, so a live query is made
                // instead.
                return _listening ? _status : GetStatus();
            }

            set
            {
                // The setter only writes the cache and publishes nothing. Subscribers are notified
                // only from OnConnectionStatusChanged.
                _status = value;
            }
        }

        /// <summary>
        /// Start listening to telecom status changes.
        /// </summary>
        public void StartListening()
        {
            // A non-null receiver means listening has already started, so a second call cannot
            // register a duplicate receiver.
            if (_broadcastReceiver != null)
            {
                return;
            }

            _listening = true;
            _broadcastReceiver = new BaseBroadcastReceiver();
            // Subscribing before RegisterReceiver means a broadcast delivered right after
            // registration already has a handler.
            _broadcastEventSubscription = _broadcastReceiver.Observe().SafeSubscribe(OnConnectionStatusChanged);
            var filter = new IntentFilter(ConnectivityManager.ConnectivityAction);
            Application.Context.RegisterReceiver(_broadcastReceiver, filter);

            // Because _listening is already true, later reads of Status return this seeded value
            // until a broadcast replaces it.
            Status = GetStatus();
            ApplicationLog.WriteInfo($"ConnectionStatusMonitor DEBUG start listening, with start value {Status}");
        }

        /// <summary>
        /// Stop listening to telecom status changes.
        /// </summary>
        public void StopListening()
        {
            if (_broadcastReceiver == null)
            {
                return;
            }

            // Clearing this flag makes Status fall back to live system queries.
            _listening = false;
            Application.Context.UnregisterReceiver(_broadcastReceiver);
            _broadcastEventSubscription.Dispose();
            _broadcastReceiver.Dispose();
            _broadcastReceiver = null;
        }

        private void OnConnectionStatusChanged(BroadcastReceived changedEvent)
        {
            // If the extra is missing or is not a NetworkInfo, the value is null, and GetStatus
            // classifies it as Disconnected.
            NetworkInfo networkInfo = changedEvent.Intent.Extras.GetParcelable("networkInfo") as NetworkInfo;
            ApplicationLog.WriteInfo($"ConnectionStatusMonitor DEBUG changed event received {networkInfo}");
            // While listening, Status returns the cache, so oldStatus is the last stored
            // classification.
            ConnectionStatus oldStatus = Status;
            ConnectionStatus newStatus = GetStatus(networkInfo);
            // The cache is always updated, but only a real change is published. For example, Wifi
            // to Wifi is dropped, while Wifi to Data emits NewStatus Data and OldStatus Wifi.
            Status = newStatus;

            if (oldStatus == newStatus)
            {
                return;
            }

            ApplicationLog.WriteInfo($"ConnectionStatusMonitor DEBUG ConnectionStatusChanged from {oldStatus} to {newStatus}");
            _connectionStatusChangedSubject.OnNext(new ConnectionStatusChanged(newStatus, oldStatus));
        }

        /// <summary>
        /// Gets current connection status.
        /// </summary>
        /// <returns>Current connection status.</returns>
        public ConnectionStatus GetStatus()
        {
            // ActiveNetworkInfo can be null when no network is active, and the overload below maps
            // that to Disconnected.
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
            return GetStatus(networkInfo);
        }

        private ConnectionStatus GetStatus(NetworkInfo networkInfo)
        {
            var currentStatus = ConnectionStatus.Unknown;

            try
            {
                if (networkInfo != null && networkInfo.IsConnected)
                {
                    // Any connected type other than Wifi, such as mobile or ethernet, counts as
                    // Data.
                    currentStatus = networkInfo.Type == ConnectivityType.Wifi ? ConnectionStatus.Wifi : ConnectionStatus.Data;
                }
                else
                {
                    ApplicationLog.WriteInfo($"ConnectionStatusMonitor DEBUG ConnectionStatusMonitor activeNetworkInfo is not connected {networkInfo}");

                    currentStatus = ConnectionStatus.Disconnected;
                }
            }
            catch (Exception ex)
            {
                // If reading networkInfo throws, the result stays Unknown.
                ApplicationLog.WriteError(ex);
            }

            ApplicationLog.WriteInfo($"ConnectionStatusMonitor DEBUG GetStatus {currentStatus}");

            return currentStatus;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposal only stops listening; the subject is left open.
            StopListening();
        }
    }
}
