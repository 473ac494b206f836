/*
 * Registers the manual crash-log event handler in Autofac as one shared instance.
 */
using Autofac;
using CyveTor.Client.Android.Crashes;

class CrashLoggerModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ManualCrashLogEventHandler>().SingleInstance();
    }
}
