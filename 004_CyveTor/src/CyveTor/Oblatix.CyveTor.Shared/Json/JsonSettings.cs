namespace Oblatix.CyveTor.Shared.Json
{
    using Newtonsoft.Json;

    public static class JsonSettings
    {
        /// <summary>
        /// The settings the application stores JSON with: dates in ISO format, nulls left out.
        /// </summary>
        public static JsonSerializerSettings Default { get; } = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
