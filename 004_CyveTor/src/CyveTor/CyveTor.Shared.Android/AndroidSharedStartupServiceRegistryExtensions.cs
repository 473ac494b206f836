namespace CyveTor.Shared.Android
{
    using Oblatix.CyveTor.Shared.StartupServices;

    using CyveTor.Shared.Android.Monitors;

    /// <summary>
    /// IStartupServiceRegistry extensions.
    /// </summary>
    public static class AndroidSharedStartupServiceRegistryExtensions
    {
        /// <summary>
        /// Registers Android Shared services into IStartupServiceRegistry.
        /// </summary>
        /// <param name="startupServiceRegistry">Instance of IStartupServiceRegistry.</param>
        /// <returns>Instance of IStartupServiceRegistry.</returns>
        public static IStartupServiceRegistry AddAndroidSharedServices(this IStartupServiceRegistry startupServiceRegistry)
        {
            // Only the monitor service is added here. It starts and stops
            // AndroidSystemEventMonitor along with the other startup services.
            startupServiceRegistry.Add<AndroidMonitorModuleService>();
            // Returns the same registry so further Add calls can be chained.
            return startupServiceRegistry;
        }
    }
}
