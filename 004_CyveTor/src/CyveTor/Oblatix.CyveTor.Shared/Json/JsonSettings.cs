namespace Oblatix.CyveTor.Shared.Json
{
    using Newtonsoft.Json;

    public static class JsonSettings
    {
        /// <summary>
        /// The settings the application stores JSON with: dates in ISO format, nulls left out, and strings
        /// that look like dates left strings where no type asks for a date.
        /// </summary>
        public static JsonSerializerSettings Default { get; } = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateParseHandling = DateParseHandling.None,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
