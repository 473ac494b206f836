namespace CyveTor.Client.Common.Providers.TimelineSource.Locations
{
    /// <summary>
    /// The values places and movements are stored under in the locations timeline.
    /// </summary>
    public static class Fields
    {
        public const string Location = "Location";
        public const string Display = "Display";
        public const string Movement = "Movement";
        public const string Rectangle = "Rectangles";
        public const string Line = "Points";

        /// <summary>Separates the points of a ring (the corners of a rectangle).</summary>
        public const string InnerSeparator = ";";
    }
}
