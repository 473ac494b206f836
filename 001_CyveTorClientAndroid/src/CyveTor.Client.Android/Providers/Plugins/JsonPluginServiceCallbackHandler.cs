using Android.OS;
using Newtonsoft.Json;
using CyveTor.Plugins.Common;

namespace CyveTor.Client.Android.Providers.Plugins
{
    /// <summary>
    /// Reads a plugin's reply: its resource as JSON on success, else the error it tells.
    /// </summary>
    public class JsonPluginServiceCallbackHandler : IPluginServiceCallbackHandler
    {
        public PluginServiceResult<TResource> Handle<TResource>(string pluginName, string pluginAction, int resultCode, Bundle resultData)
        {
            var result = new PluginServiceResult(pluginName, pluginAction);
            if (resultCode != PluginServiceParameterNames.SuccessResultCode)
            {
                return result.WithError<TResource>(new PluginServiceError { Details = resultData?.GetString(PluginServiceParameterNames.ErrorParameterName) });
            }

            return result.WithResource(JsonConvert.DeserializeObject<TResource>(resultData.GetString(PluginServiceParameterNames.ResultParameterName)));
        }
    }
}
