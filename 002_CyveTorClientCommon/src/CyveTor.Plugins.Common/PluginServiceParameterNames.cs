namespace CyveTor.Plugins.Common
{
    /// <summary>
    /// The extras the app calls a plugin's service with, and those of the plugin's reply.
    /// </summary>
    public static class PluginServiceParameterNames
    {
        public const string FromTimestampParameterName = "FromTimestamp";
        public const string ToTimestampParameterName = "ToTimestamp";
        public const string ResultParameterName = "Result";
        public const string ErrorParameterName = "Error";
        public const int SuccessResultCode = 0;
    }
}
