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
}
