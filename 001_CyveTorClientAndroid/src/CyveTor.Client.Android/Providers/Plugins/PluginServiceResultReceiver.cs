using System;
using Android.OS;

namespace CyveTor.Client.Android.Providers.Plugins
{
    /// <summary>
    /// Hands the plugin service's reply to the waiting call.
    /// </summary>
    public class PluginServiceResultReceiver : ResultReceiver
    {
        public const string ReceiverKey = "ResultReceiver";

        private readonly Action<int, Bundle> _onResult;

        public PluginServiceResultReceiver(Handler handler, Action<int, Bundle> onResult) : base(handler)
        {
            _onResult = onResult;
        }

        protected override void OnReceiveResult(int resultCode, Bundle resultData)
        {
            _onResult(resultCode, resultData);
        }
    }
}
