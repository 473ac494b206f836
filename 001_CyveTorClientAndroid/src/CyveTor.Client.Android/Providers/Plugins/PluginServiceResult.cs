/*
 * Carries the outcome of a plugin call. The base class holds only the plugin package and action.
 * The generic subclass adds either a resource or an error. WithResource and WithError turn that
 * identity into a typed success or failure, as GetAsync does on a timeout.
 */
using CyveTor.Plugins.Common;

namespace CyveTor.Client.Android.Providers.Plugins
{
    public class PluginServiceResult<TResource> : PluginServiceResult
    {
        private readonly TResource _resource;
        private readonly PluginServiceError _error;

        public TResource Resource => _resource;

        public PluginServiceError Error => _error;

        public PluginServiceResult(string pluginPackageName, string pluginAction, TResource resource, PluginServiceError error) : base(pluginPackageName, pluginAction)
        {
            _resource = resource;
            _error = error;
        }
    }

    public class PluginServiceResult
    {
        private readonly string _pluginPackageName;
        private readonly string _pluginAction;

        public string PluginPackageName => _pluginPackageName;
        public string PluginAction => _pluginAction;

        public PluginServiceResult(string pluginPackageName, string pluginAction)
        {
            _pluginPackageName = pluginPackageName;
            _pluginAction = pluginAction;
        }
        
        public PluginServiceResult<TNewResource> WithResource<TNewResource>(TNewResource resource)
        {
            return new PluginServiceResult<TNewResource>(PluginPackageName, PluginAction, resource, null);
        }
        
        public PluginServiceResult<TNewResource> WithError<TNewResource>(PluginServiceError error)
        {
            // Error results hold default(TNewResource), which is null for the arrays the calls
            // source requests, so Error must be checked before Resource is read.
            return new PluginServiceResult<TNewResource>(PluginPackageName, PluginAction, default, error);
        }
    }
}
