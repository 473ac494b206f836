/*
 * Defines four connection states as a plain enumeration.
 */
namespace Oblatix.CyveTor.Shared.Monitors
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// First member, so value zero and the default.
        /// </summary>
        Unknown,
        Wifi,
        Data,
        Disconnected
    }
}
