/*
 * Autofac module that registers both system notification updaters as single instances; the
 * notification updater takes the display updater in its constructor, so both are resolved once.
 */
using Autofac;
using CyveTor.Client.Android.Notifications.SystemNotifications;

internal class SystemNotificationsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<SystemNotificationUpdater>().SingleInstance();
        builder.RegisterType<StopwatchDisplayUpdater>().SingleInstance();
    }
}
