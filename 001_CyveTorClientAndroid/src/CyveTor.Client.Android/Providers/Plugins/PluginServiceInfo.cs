/*
 * Describes one resolved plugin service: its service class, package, shared user id, version name
 * and version code. ResolvePluginServiceInfoForAction builds and ranks these by version. GetAsync
 * uses the service and package names to target the service.
 */
namespace CyveTor.Client.Android.Providers.Plugins
{
    public class PluginServiceInfo
    {
        private readonly string _serviceName;
        private readonly string _packageName;
        private readonly string _sharedUserId;
        private readonly string _versionName;
        private readonly int _versionCode;

        public string ServiceName => _serviceName;

        public string PackageName => _packageName;

        public string SharedUserId => _sharedUserId;

        public string VersionName => _versionName;

        public int VersionCode => _versionCode;

        public PluginServiceInfo(string serviceName, string packageName, string sharedUserId, string versionName, int versionCode)
        {
            _serviceName = serviceName;
            _packageName = packageName;
            _sharedUserId = sharedUserId;
            _versionName = versionName;
            _versionCode = versionCode;
        }
    }
}
