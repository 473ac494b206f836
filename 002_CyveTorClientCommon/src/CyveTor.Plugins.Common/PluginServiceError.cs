using System;

namespace CyveTor.Plugins.Common
{
    /// <summary>
    /// What went wrong in a plugin call, as the plugin or the app tells it.
    /// </summary>
    public class PluginServiceError
    {
        public string Details { get; set; }

        public static PluginServiceError Create(Exception exception) => new PluginServiceError { Details = exception.GetType().Name + ": " + exception.Message };
    }
}
