namespace Oblatix.CyveTor.Client.Resources
{
    /// <summary>
    /// Texts of the client shown in the system notifications.
    /// </summary>
    public static class ClientResourceStrings
    {
        public const string NotificationSystemTitle = "Stopwatch is running"; // title of the stopwatch notification; its text holds the tags
        public const string NotificationSystemSuffixBillable = " ($)"; // added to the tags of a billable stopwatch
        public const string NotificationSystemStopAction = "Stop"; // the notification's button that stops the stopwatch
    }
}
