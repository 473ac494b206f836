/*
 * Follows screen-on, screen-off and user-present broadcasts and republishes them as two streams:
 * screen usage (On or Off) and locked state, where locked means the user is not present.
 * StartListening reads the initial interactive state from PowerManager and publishes it, then
 * registers a BaseBroadcastReceiver for the three actions. The Status and UserPresent setters
 * publish only on real changes. StartListening also publishes the current values once, so
 * subscribers present at start always get an initial value. StopListening and Dispose unregister
 * the receiver, and a null check makes repeated calls do nothing.
 */
namespace Oblatix.CyveTor.Shared.Monitors
{
    using System;
    using System.Reactive.Subjects;

    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;

    using global::Oblatix.CyveTor.Shared.Logging;

    /// <summary>
    /// Screen usage monitor for the Android platform.
    /// </summary>
    public class ScreenUsageMonitor : IDisposable
    {
        private readonly Subject<ScreenUsageChanged> _screenUsageChangedSubject = new Subject<ScreenUsageChanged>();
        private readonly Subject<ScreenLockedStateChanged> _screenLockedChangedSubject = new Subject<ScreenLockedStateChanged>();

        private BaseBroadcastReceiver _broadcastReceiver;
        private IDisposable _broadcastEventSubscription;
        private DateTimeOffset _lastChange;
        private ScreenState _status;
        private bool _userPresent;

        /// <summary>
        /// Observe screen usage state.
        /// </summary>
        /// <returns>Observable that produce screen usage events.</returns>
        public IObservable<ScreenUsageChanged> ObserveScreenUsage()
        {
            return _screenUsageChangedSubject;
        }

        /// <summary>
        /// Observe screen locked state.
        /// </summary>
        /// <returns>Observable that produce screen locked events.</returns>
        public IObservable<ScreenLockedStateChanged> ObserveLockedState()
        {
            return _screenLockedChangedSubject;
        }

        /// <summary>
        /// Gets or sets current screen status.
        /// </summary>
        public ScreenState Status
        {
            get
            {
                return _status;
            }

            set
            {
                // Equal values are ignored, so repeated screen-on broadcasts emit nothing.
                if (_status == value)
                {
                    return;
                }

                _status = value;
                OnScreenUsageChanged(_status);
            }
        }

        /// <summary>
        /// Gets or sets UserPresent state.
        /// </summary>
        public bool UserPresent
        {
            get
            {
                return _userPresent;
            }

            set
            {
                if (value == _userPresent)
                {
                    return;
                }

                _userPresent = value;
                OnUserPresenceChanged(_userPresent);
            }
        }

        /// <summary>
        /// Start listening if user using screen.
        /// </summary>
        public void StartListening()
        {
            // A non-null receiver means listening is active, so a duplicate registration is
            // skipped.
            if (_broadcastReceiver != null)
            {
                return;
            }

            var powerManager = (PowerManager)Application.Context.GetSystemService(Context.PowerService);
            // IsInteractive is used above KitkatWatch (API 20); older versions fall back to
            // IsScreenOn.
            bool interactive = Build.VERSION.SdkInt > BuildVersionCodes.KitkatWatch ? powerManager.IsInteractive : powerManager.IsScreenOn;

            Status = interactive ? ScreenState.On : ScreenState.Off;
            // Presence at start is inferred from interactivity. For example, if interactive is
            // true, UserPresent changes from false to true and an unlocked event is published
            // here. The explicit publish below then sends unlocked again. If interactive is false,
            // the setter does nothing, so locked is published only once.
            UserPresent = interactive;

            _screenUsageChangedSubject.OnNext(new ScreenUsageChanged(Status));
            _screenLockedChangedSubject.OnNext(new ScreenLockedStateChanged(!UserPresent));

            _broadcastReceiver = new BaseBroadcastReceiver();
            // Subscribing before RegisterReceiver means a broadcast arriving right after
            // registration already has a handler.
            _broadcastEventSubscription = _broadcastReceiver.Observe().SafeSubscribe(OnScreenStateIntent);
            var screenStateFilter = new IntentFilter();
            screenStateFilter.AddAction(Intent.ActionScreenOn);
            screenStateFilter.AddAction(Intent.ActionScreenOff);
            screenStateFilter.AddAction(Intent.ActionUserPresent);
            Application.Context.RegisterReceiver(_broadcastReceiver, screenStateFilter);
        }

        /// <summary>
        /// Stop listening user-screen interaction.
        /// </summary>
        public void StopListening()
        {
            if (_broadcastReceiver == null)
            {
                return;
            }

            Application.Context.UnregisterReceiver(_broadcastReceiver);
            _broadcastEventSubscription.Dispose();
            _broadcastReceiver.Dispose();
            // Clearing the receiver lets StartListening register again later. The cached Status
            // and UserPresent values are kept.
            _broadcastReceiver = null;
        }

        /// <summary>
        /// Gets current screen state.
        /// </summary>
        /// <returns>Current screen state.</returns>
        public ScreenState GetCurrentState()
        {
            return Status;
        }

        private void OnScreenStateIntent(BroadcastReceived changedEvent)
        {
            Intent intent = changedEvent.Intent;
            // Actions are matched by string equality, and any other action is ignored.
            if (intent.Action.Equals(Intent.ActionScreenOn))
            {
                // Screen on by itself does not unlock; presence waits for the user-present
                // broadcast.
                Status = ScreenState.On;
            }
            else if (intent.Action.Equals(Intent.ActionScreenOff))
            {
                Status = ScreenState.Off;
                // Screen off implies locked. If the user was present, setting UserPresent to false
                // publishes a locked event.
                UserPresent = false;
            }
            else if (intent.Action.Equals(Intent.ActionUserPresent))
            {
                // This is the only broadcast that marks the user present, so it produces the
                // unlocked event.
                UserPresent = true;
            }
        }

        private void OnScreenUsageChanged(ScreenState screenState)
        {
            // Records the time of each real screen status change.
            _lastChange = DateTimeOffset.Now;

            ApplicationLog.WriteDebug($"Screen status = {screenState}");

            // Publishes Status rather than the argument. They are equal because the setter assigns
            // before calling.
            _screenUsageChangedSubject.OnNext(new ScreenUsageChanged(Status));
        }

        private void OnUserPresenceChanged(bool userPresent)
        {
            // Locked is the inverse of presence: a present value of true emits IsLocked false.
            _screenLockedChangedSubject.OnNext(new ScreenLockedStateChanged(!userPresent));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposal only unregisters the receiver; both subjects stay open.
            StopListening();
        }
    }
}
