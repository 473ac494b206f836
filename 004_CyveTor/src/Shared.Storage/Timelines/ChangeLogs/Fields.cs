namespace Shared.Storage.Timelines.ChangeLogs
{
    public static class Fields
    {
        /// <summary>Separates the parts of one value, such as the latitude and longitude of a point.</summary>
        public const string InnerSeparator = ",";
    }
}
