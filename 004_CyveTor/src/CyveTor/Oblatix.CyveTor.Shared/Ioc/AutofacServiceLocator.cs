namespace Oblatix.CyveTor.Shared.Ioc.Autofac
{
    using global::Autofac;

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
