namespace Oblatix.CyveTor.Shared.SystemInformation
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;

    using Oblatix.CyveTor.Shared.DeviceInformation;

    /// <summary>
    /// The environment (this installation on this device) that timelines are created in and published from.
    /// </summary>
    public class SystemEnvironment
    {
        private SystemEnvironment(string environmentId, string deviceName, string deviceSystemName, string applicationVersion)
        {
            EnvironmentId = environmentId;
            DeviceName = deviceName;
            DeviceSystemName = deviceSystemName;
            ApplicationVersion = applicationVersion;
        }

        public string EnvironmentId { get; }

        public string DeviceName { get; }

        public string DeviceSystemName { get; }

        public string ApplicationVersion { get; }

        public string DotNet => RuntimeInformation.FrameworkDescription;

        /// <summary>The device's address on its network: of an interface that is up, other than loopback, IPv4 first; null when it has none.</summary>
        public string DeviceAddress => NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(i => i.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .OrderBy(a => a.AddressFamily != AddressFamily.InterNetwork)
            .FirstOrDefault()?.ToString();

        [Obsolete("The environment of a timeline comes from the timeline; this is the environment of this installation.")]
        public static SystemEnvironment CreateCurrent(SystemInfo systemInfo, DeviceInfo deviceInfo)
        {
            return new SystemEnvironment(deviceInfo.EnvironmentId, deviceInfo.DeviceName, deviceInfo.DeviceSystemName, systemInfo.ApplicationVersion.ToString());
        }
    }
}
