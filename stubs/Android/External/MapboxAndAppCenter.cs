// Stand-ins for the Mapbox SDK (Com.Mapbox.Mapboxsdk) and the AppCenter crash-report service (Microsoft.AppCenter):
// they only record what the app gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Com.Mapbox.Mapboxsdk
{
    public class Mapbox : Java.Lang.Object
    {
        public static string AccessToken { get; private set; }

        public static bool? Connected { get; private set; }

        public static Mapbox GetInstance(Context context, string accessToken)
        {
            AccessToken = accessToken;
            return new Mapbox();
        }

        public static void SetConnected(Java.Lang.Boolean connected)
        {
            Connected = connected.Value;
        }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        public static Type[] StartedServices { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            StartedServices = services;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>The errors reported while the Crashes service was started.</summary>
        public static List<Exception> TrackedErrors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.StartedServices.Contains(typeof(Crashes)))
                return;
            lock (TrackedErrors) TrackedErrors.Add(exception);
        }
    }
}
