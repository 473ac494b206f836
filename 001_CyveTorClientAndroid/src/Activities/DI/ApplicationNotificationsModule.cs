/*
 * Autofac module that registers the notification hub as one shared instance, so every resolver
 * publishes through the same hub.
 */
using Autofac;
using CyveTor.Client.Android.Notifications.ApplicationNotifications;

internal class ApplicationNotificationsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<NotificationHub>().SingleInstance();
        base.Load(builder);
    }
}
