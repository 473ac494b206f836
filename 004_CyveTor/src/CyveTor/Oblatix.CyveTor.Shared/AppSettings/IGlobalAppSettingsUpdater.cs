namespace Oblatix.CyveTor.Shared.AppSettings
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The settings being changed; nothing is saved until CommitAsync.
    /// </summary>
    public interface IGlobalAppSettingsUpdater : IGlobalAppSettingsSnapshot, IDisposable
    {
        void Update(string key, object value);

        Task CommitAsync(CancellationToken cancellationToken);
    }
}
