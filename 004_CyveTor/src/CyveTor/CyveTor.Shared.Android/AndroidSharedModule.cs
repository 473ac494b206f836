/*
 * Registers the settings snapshot returned by the resolved GlobalAppSettings as one shared
 * instance for every consumer.
 */
namespace CyveTor.Shared.Android
{
    using Autofac;

    using Oblatix.CyveTor.Shared.AppSettings;

    using CyveTor.Shared.Android.Configuration;
    using CyveTor.Shared.Android.Monitors;

    /// <summary>
    /// AndroidSharedModule implementation.
    /// </summary>
    public class AndroidSharedModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            // The lambda runs only on the first resolve, and its result is reused afterwards.
            builder.Register(c => c.Resolve<GlobalAppSettings>().GetSnapshot()).SingleInstance();
        }
    }
}
