namespace Oblatix.CyveTor.Shared.Ioc
{
    /// <summary>
    /// Gives the application's services to code that Android creates (receivers, services).
    /// </summary>
    public interface IServiceLocator
    {
        T GetInstance<T>();
    }
}
