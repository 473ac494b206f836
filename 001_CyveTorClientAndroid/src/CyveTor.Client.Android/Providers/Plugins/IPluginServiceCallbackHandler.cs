using Android.OS;

namespace CyveTor.Client.Android.Providers.Plugins
{
    public interface IPluginServiceCallbackHandler
    {
        /// <summary>
        /// Turns a plugin's result code and bundle into a typed result.
        /// </summary>
        PluginServiceResult<TResource> Handle<TResource>(string pluginName, string pluginAction, int resultCode, Bundle resultData);
    }
}
