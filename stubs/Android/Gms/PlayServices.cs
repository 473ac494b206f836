// Stand-in for Google Play services (Xamarin.GooglePlayServices.Location / .Basement): the fused location provider
// and activity recognition keep the pending intents the app registers, and the host delivers location fixes and
// activity results to them, as Play services would.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>Whether Play services are on the device; the host may take them away.</summary>
        public static bool Installed { get; set; } = true;

        public int IsGooglePlayServicesAvailable(Context context) => Installed ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;

        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Location
{
    public class DetectedActivity : Java.Lang.Object
    {
        public const int InVehicle = 0;
        public const int OnBicycle = 1;
        public const int OnFoot = 2;
        public const int Still = 3;
        public const int Unknown = 4;
        public const int Tilting = 5;
        public const int Walking = 7;
        public const int Running = 8;

        public DetectedActivity(int type, int confidence)
        {
            Type = type;
            Confidence = confidence;
        }

        public int Type { get; }
        public int Confidence { get; }
    }

    public class ActivityRecognitionResult : Java.Lang.Object, IParcelable
    {
        const string ExtraKey = "com.google.android.location.internal.EXTRA_ACTIVITY_RESULT";

        public ActivityRecognitionResult(IList<DetectedActivity> probableActivities, long time, long elapsedRealtimeMillis)
        {
            ProbableActivities = probableActivities;
            Time = time;
        }

        public IList<DetectedActivity> ProbableActivities { get; }

        /// <summary>UTC time of the detection, in milliseconds since 1970.</summary>
        public long Time { get; }

        public static ActivityRecognitionResult ExtractResult(Intent intent) => intent.Extras.Get(ExtraKey) as ActivityRecognitionResult;

        internal Bundle ToExtras() => PendingResults.Extras(ExtraKey, this);
    }

    public class LocationResult : Java.Lang.Object, IParcelable
    {
        const string ExtraKey = "com.google.android.gms.location.EXTRA_LOCATION_RESULT";

        LocationResult(IList<Android.Locations.Location> locations)
        {
            Locations = locations;
        }

        public IList<Android.Locations.Location> Locations { get; }

        public static LocationResult Create(IList<Android.Locations.Location> locations) => new LocationResult(locations);

        public static LocationResult ExtractResult(Intent intent) => intent.Extras.Get(ExtraKey) as LocationResult;

        internal Bundle ToExtras() => PendingResults.Extras(ExtraKey, this);
    }

    public class LocationAvailability : Java.Lang.Object, IParcelable
    {
        const string ExtraKey = "com.google.android.gms.location.EXTRA_LOCATION_AVAILABILITY";

        public LocationAvailability(bool isLocationAvailable)
        {
            IsLocationAvailable = isLocationAvailable;
        }

        public bool IsLocationAvailable { get; }

        public static LocationAvailability ExtractLocationAvailability(Intent intent) => intent.Extras.Get(ExtraKey) as LocationAvailability;

        internal Bundle ToExtras() => PendingResults.Extras(ExtraKey, this);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityBalancedPowerAccuracy = 102;

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }
        public long MaxWaitTime { get; private set; }

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetMaxWaitTime(long millis)
        {
            MaxWaitTime = millis;
            return this;
        }
    }

    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => new FusedLocationProviderClient();
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        /// <summary>The location requests of the app, with the pending intent each delivers to.</summary>
        public static List<(LocationRequest Request, PendingIntent Intent)> Requests { get; } = new List<(LocationRequest, PendingIntent)>();

        public Task RequestLocationUpdatesAsync(LocationRequest request, PendingIntent callbackIntent)
        {
            lock (Requests)
            {
                Requests.RemoveAll(r => r.Intent == callbackIntent);
                Requests.Add((request, callbackIntent));
            }
            return Task.CompletedTask;
        }

        public Task RemoveLocationUpdatesAsync(PendingIntent callbackIntent)
        {
            lock (Requests) Requests.RemoveAll(r => r.Intent == callbackIntent);
            return Task.CompletedTask;
        }

        /// <summary>Delivers fixes to every registered pending intent; returns how many intents got them.</summary>
        public static int Deliver(IList<Android.Locations.Location> locations) => Send(LocationResult.Create(locations).ToExtras());

        /// <summary>Tells the registered pending intents whether locations can be had.</summary>
        public static int DeliverAvailability(bool isLocationAvailable) => Send(new LocationAvailability(isLocationAvailable).ToExtras());

        static int Send(Bundle extras)
        {
            PendingIntent[] intents;
            lock (Requests) intents = Requests.Select(r => r.Intent).ToArray();
            return PendingResults.Send(intents, extras);
        }
    }

    public class ActivityRecognitionClient : Java.Lang.Object
    {
        /// <summary>The activity-update requests of the app: scan interval and the pending intent each delivers to.</summary>
        public static List<(long IntervalMillis, PendingIntent Intent)> Requests { get; } = new List<(long, PendingIntent)>();

        public ActivityRecognitionClient(Context context)
        {
        }

        public Task RequestActivityUpdatesAsync(long detectionIntervalMillis, PendingIntent callbackIntent)
        {
            lock (Requests)
            {
                Requests.RemoveAll(r => r.Intent == callbackIntent);
                Requests.Add((detectionIntervalMillis, callbackIntent));
            }
            return Task.CompletedTask;
        }

        public Task RemoveActivityUpdatesAsync(PendingIntent callbackIntent)
        {
            lock (Requests) Requests.RemoveAll(r => r.Intent == callbackIntent);
            return Task.CompletedTask;
        }

        /// <summary>Delivers an activity result to every registered pending intent; returns how many got it.</summary>
        public static int Deliver(ActivityRecognitionResult result)
        {
            PendingIntent[] intents;
            lock (Requests) intents = Requests.Select(r => r.Intent).ToArray();
            return PendingResults.Send(intents, result.ToExtras());
        }
    }

    /// <summary>How Play services hands a result to the pending intents registered for it.</summary>
    static class PendingResults
    {
        public static Bundle Extras(string key, IParcelable result)
        {
            var extras = new Bundle();
            extras.PutParcelable(key, result);
            return extras;
        }

        public static int Send(PendingIntent[] intents, Bundle extras)
        {
            foreach (var intent in intents)
                intent.Send(extras);
            return intents.Length;
        }
    }
}
