namespace Shared.Storage.Databases
{
    using Autofac;

    /// <summary>
    /// Registers the services of one database provider, such as the SQLite one.
    /// </summary>
    public interface IDatabaseServiceProvider
    {
        void RegisterServices(ContainerBuilder builder);
    }
}
