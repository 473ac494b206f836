/*
 * Registers Configuration as a container-wide singleton, so all consumers share its state and
 * change stream.
 */
namespace CyveTor.Shared.Android.Configuration
{
    using Autofac;

    /// <summary>
    /// Configuration module registration.
    /// </summary>
    public class ConfigurationModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Configuration>().SingleInstance();
        }
    }
}
