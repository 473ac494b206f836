using System;

namespace CyveTor.Plugins.Common
{
    /// <summary>
    /// The plugin app that offers the action is not on the device.
    /// </summary>
    public class PluginNotInstalledException : Exception
    {
        public PluginNotInstalledException(string packageName, string action) : base($"Plugin {packageName} with action {action} is not installed.")
        {
            PackageName = packageName;
            Action = action;
        }

        public string PackageName { get; }

        public string Action { get; }
    }

    /// <summary>
    /// What went wrong in a plugin call, as the plugin or the app tells it.
    /// </summary>
    public class PluginServiceError
    {
        public string Details { get; set; }

        public static PluginServiceError Create(Exception exception) => new PluginServiceError { Details = exception.GetType().Name + ": " + exception.Message };
    }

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
