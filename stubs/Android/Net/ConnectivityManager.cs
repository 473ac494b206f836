// Stand-in for Android.Net: ConnectivityManager, NetworkInfo and Uri.
namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        public NetworkInfo ActiveNetworkInfo => Android.StandIn.Device.ActiveNetwork;
    }

    public class NetworkInfo : Java.Lang.Object, Android.OS.IParcelable
    {
        public NetworkInfo(ConnectivityType type, bool isConnected)
        {
            Type = type;
            IsConnected = isConnected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }

        public override string ToString() => $"NetworkInfo: type: {Type}, connected: {IsConnected}";
    }

    public class Uri : Java.Lang.Object
    {
        readonly string value;

        Uri(string value)
        {
            this.value = value;
        }

        public static Uri Parse(string value) => new Uri(value);

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri.value + "/" + System.Uri.EscapeDataString(pathSegment));

        public string LastPathSegment => System.Uri.UnescapeDataString(value.Substring(value.LastIndexOf('/') + 1));

        public override string ToString() => value;
    }
}
