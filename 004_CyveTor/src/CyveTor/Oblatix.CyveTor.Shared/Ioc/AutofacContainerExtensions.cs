namespace Oblatix.CyveTor.Shared.Ioc.Autofac
{
    using global::Autofac;

    public static class AutofacContainerExtensions
    {
        /// <summary>
        /// Adds the registrations of the builder to an already built container.
        /// </summary>
        public static void UpdateContainer(this ContainerBuilder builder, IContainer container)
        {
#pragma warning disable 618
            builder.Update(container);
#pragma warning restore 618
        }
    }
}
