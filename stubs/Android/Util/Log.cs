// Stand-in for Android.Util.Log: lines go to the device log, which the host prints.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message) => Write("D", tag, message);
        public static int Info(string tag, string message) => Write("I", tag, message);
        public static int Error(string tag, string message) => Write("E", tag, message);

        static int Write(string level, string tag, string message)
        {
            Android.StandIn.Device.Log($"{level}/{tag}: {message}");
            return 0;
        }
    }
}
