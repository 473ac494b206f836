namespace Oblatix.CyveTor.Shared.DeviceInformation
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDeviceInfoReader
    {
        Task<DeviceInfo> GetDeviceInfoAsync(CancellationToken cancellationToken);
    }
}
