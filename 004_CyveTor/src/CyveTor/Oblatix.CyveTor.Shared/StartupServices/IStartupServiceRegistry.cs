namespace Oblatix.CyveTor.Shared.StartupServices
{
    /// <summary>
    /// Collects the startup services of the application, in the order they start.
    /// </summary>
    public interface IStartupServiceRegistry
    {
        IStartupServiceRegistry Add<T>() where T : IStartupService;
    }
}
