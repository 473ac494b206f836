// Stand-in for Android.Locations.Location: one position fix.
namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }

        /// <summary>UTC time of the fix, in milliseconds since 1970.</summary>
        public long Time { get; set; }
    }
}
