/*
 * Pairs a display label with a callback that receives an AppCompatActivity when it runs; a
 * notification message carries it as its optional action, and both values are stored unchanged.
 */
using System;
using Android.Support.V7.App;

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public class NotificationMessageAction
    {
        private readonly Action<AppCompatActivity> _onExecute;
        private readonly string _displayName;

        public string DisplayName => _displayName;
        
        public Action<AppCompatActivity> OnExecute => _onExecute;
    
        public NotificationMessageAction(string displayName, Action<AppCompatActivity> onExecute)
        {
            _displayName = displayName;
            _onExecute = onExecute;
        }
    }
}
