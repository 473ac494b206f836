namespace CyveTor.Shared.Android.ServiceLocator
{
    using Oblatix.CyveTor.Shared.Ioc;

    /// <summary>
    /// Service locator.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Gets or sets a service locator instance.
        /// </summary>
        public static IServiceLocator Current { get; set; }
    }
}
