namespace Oblatix.CyveTor.Shared.SystemInformation
{
    using System;
    using System.Runtime.InteropServices;

    using Android.OS;

    /// <summary>
    /// The application and the system it runs on.
    /// </summary>
    public class SystemInfo
    {
        public static SystemInfo Current { get; } = new SystemInfo();

        public string ApplicationName => "CyveTor";

        public Version ApplicationVersion => typeof(SystemInfo).Assembly.GetName().Version;

        public string OperatingSystem => "Android";

        public Version OperatingSystemVersion => new Version((int)Build.VERSION.SdkInt, 0);

        public string Platform => RuntimeInformation.OSArchitecture.ToString();
    }
}
