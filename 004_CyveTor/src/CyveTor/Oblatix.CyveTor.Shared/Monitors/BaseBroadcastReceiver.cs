namespace Oblatix.CyveTor.Shared.Monitors
{
    using System;
    using System.Reactive.Subjects;

    using Android.App;
    using Android.Content;

    /// <summary>
    /// Base broadcast receiver.
    /// </summary>
    [BroadcastReceiver]
    public class BaseBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// A plain subject: only subscribers present when a broadcast arrives receive it. Nothing
        /// is replayed.
        /// </summary>
        private readonly Subject<BroadcastReceived> _broadcastReceivedSubject = new Subject<BroadcastReceived>();

        /// <summary>
        /// Gets observable that produce broadcast receiver events.
        /// </summary>
        /// <returns>Observable that produce broadcast receiver events.</returns>
        public IObservable<BroadcastReceived> Observe()
        {
            return _broadcastReceivedSubject;
        }

        /// <inheritdoc />
        public override void OnReceive(Context context, Intent intent)
        {
            // Subscriber code runs inside OnReceive, on the thread Android uses to deliver this
            // broadcast.
            _broadcastReceivedSubject?.OnNext(new BroadcastReceived(context, intent));
        }
    }
}
