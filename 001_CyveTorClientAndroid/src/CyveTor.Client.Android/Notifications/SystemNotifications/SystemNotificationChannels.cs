namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public static class SystemNotificationChannels
    {
        /// <summary>
        /// Android identifies channels by these ids; changing one makes a new channel.
        /// </summary>
        public const string NOTIFICATIONCHANNELID_General = "ChannelId_General";
        public const string NOTIFICATIONCHANNELID_Timer = "ChannelId_Timer";
    }
}
