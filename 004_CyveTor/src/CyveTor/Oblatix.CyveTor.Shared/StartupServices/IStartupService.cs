namespace Oblatix.CyveTor.Shared.StartupServices
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A service that the application starts when it starts and stops when it stops.
    /// </summary>
    public interface IStartupService
    {
        Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);
    }
}
