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

    /// <summary>
    /// The service locator over the application's Autofac container.
    /// </summary>
    public class AutofacServiceLocator : IServiceLocator
    {
        private readonly IContainer _container;

        public AutofacServiceLocator(IContainer container)
        {
            _container = container;
        }

        public T GetInstance<T>() => _container.Resolve<T>();
    }
}
