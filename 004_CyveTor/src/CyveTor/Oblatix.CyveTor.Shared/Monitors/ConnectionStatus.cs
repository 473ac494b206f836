using Oblatix.CyveTor.Shared.Monitors;

namespace Oblatix.CyveTor.Shared.Monitors
{
    public enum ConnectionStatus
    {
        Unknown,
        Wifi,
        Data,
        Disconnected
    }
}
