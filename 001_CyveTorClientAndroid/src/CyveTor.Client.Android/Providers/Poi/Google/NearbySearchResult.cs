using System.Linq;

namespace CyveTor.Client.Android.Providers.Poi.Google
{
    /// <summary>
    /// One place of a Google nearby-search answer.
    /// </summary>
    public class NearbySearchResult
    {
        public string Name { get; set; }

        public string Vicinity { get; set; }

        public string[] Types { get; set; }

        public ResultGeometry Geometry { get; set; }

        /// <summary>
        /// A point of interest or establishment, rather than a street or an area.
        /// </summary>
        public bool IsRelevantResult() => Types != null && Types.Any(t => t == "point_of_interest" || t == "establishment");

        public string ToPoiDto() => Name;

        public string ToPlaceDto() => Vicinity;

        public class ResultGeometry
        {
            public ResultLocation Location { get; set; }
        }

        public class ResultLocation
        {
            public double Lat { get; set; }

            public double Lng { get; set; }
        }
    }
}
