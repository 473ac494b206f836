// Stand-in for Android.OS.Build, PowerManager, Process and SystemClock.
using System.Diagnostics;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        M = 23,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static string Manufacturer => "CyveTor";
        public static string Device => "standin";
        public static string Model => "Android stand-in";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Codename => "REL";
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive => Android.StandIn.Device.ScreenInteractive;
        public bool IsScreenOn => Android.StandIn.Device.ScreenInteractive;
    }

    public static class Process
    {
        public static int MyUid() => 10001;

        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid) => Android.StandIn.Device.KillProcess();
    }

    public static class SystemClock
    {
        static readonly Stopwatch SinceBoot = Stopwatch.StartNew();

        public static long ElapsedRealtime() => SinceBoot.ElapsedMilliseconds;
    }
}
