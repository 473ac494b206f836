namespace Oblatix.CyveTor.Shared.DeviceInformation
{
    public class DeviceInfo
    {
        public DeviceInfo(string environmentId, string deviceName, string deviceSystemName)
        {
            EnvironmentId = environmentId;
            DeviceName = deviceName;
            DeviceSystemName = deviceSystemName;
        }

        /// <summary>Identifies this installation's data on this device.</summary>
        public string EnvironmentId { get; }

        public string DeviceName { get; }

        public string DeviceSystemName { get; }
    }
}
