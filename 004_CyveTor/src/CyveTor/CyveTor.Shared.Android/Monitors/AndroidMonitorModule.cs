/*
 * Registers AndroidSystemEventMonitor as a singleton, so the startup service and other consumers
 * resolve the same monitor.
 */
namespace CyveTor.Shared.Android.Monitors
{
    using Autofac;

    /// <summary>
    /// Monitor module registration.
    /// </summary>
    public class AndroidMonitorModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AndroidSystemEventMonitor>().SingleInstance();
        }
    }
}
