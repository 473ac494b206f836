/*
 * Reads an installed package's label, data directory and version code from PackageManager and
 * keeps the results in an LRU cache of 512 entries keyed by package name. All three public getters
 * go through GetApplicationInfo, which calls Load only on a cache miss. Load logs failures and
 * returns null, and that null is stored in the cache as well.
 */
using System;
using Android.Content.PM;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Tracker.EventTracking.ValueProviders
{
    public class AndroidApplicationInfoProvider
    {
        private readonly PackageManager packageManager;
        private readonly LruCache<string, CachedApplicationInfo> cache = new LruCache<string, CachedApplicationInfo>(512);

        public AndroidApplicationInfoProvider(PackageManager packageManager)
        {
            this.packageManager = packageManager;
        }

        public string GetApplicationName(string packageName)
        {
            var applicationInfo = GetApplicationInfo(packageName);
            // Falls back to the package name itself when the package could not be read or has no
            // label.
            return applicationInfo?.ApplicationName ?? packageName;
        }

        public string GetApplicationDirectory(string packageName)
        {
            var applicationInfo = GetApplicationInfo(packageName);
            return applicationInfo?.ApplicationDirectory;
        }

        public Version GetApplicationVersion(string packageName)
        {
            var applicationInfo = GetApplicationInfo(packageName);
            // Only the major part carries data, so version code 42 gives Version 42.0; the result
            // is null when the lookup failed.
            return applicationInfo != null ? new Version(applicationInfo.VersionCode, 0) : null;
        }

        private CachedApplicationInfo GetApplicationInfo(string packageName)
        {
            // A null result from Load is cached like any other value.
            if (!cache.TryGetValue(packageName, out var value))
            {
                value = Load(packageName);
                cache[packageName] = value;
            }

            return value;
        }

        private CachedApplicationInfo Load(string packageName)
        {
            try
            {
                // Flags 0 request basic package info only; for a package that is not installed
                // Android throws NameNotFoundException, which is handled by the catch below.
                var info = packageManager.GetPackageInfo(packageName, 0);
                if (info == null)
                    return null;

                var applicationInfo = info.ApplicationInfo;
                // Name and directory stay null when ApplicationInfo is absent, but the version
                // code is still kept.
                var name = applicationInfo != null ? applicationInfo.LoadLabel(packageManager) : null;
                var applicationDirectory = applicationInfo != null ? applicationInfo.DataDir : null;
                var version = info.VersionCode;

                var result = new CachedApplicationInfo(name, applicationDirectory, version);

                return result;
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                ApplicationLog.WriteError("Trying to read application name for package " + packageName);
                return null;
            }
        }

        /// <summary>
        /// Immutable, so one cached instance can be handed to every caller.
        /// </summary>
        private class CachedApplicationInfo
        {
            public string ApplicationName { get; }
            public string ApplicationDirectory { get; }
            public int VersionCode { get; }

            public CachedApplicationInfo(string applicationName, string applicationDirectory, int versionCode)
            {
                ApplicationName = applicationName;
                ApplicationDirectory = applicationDirectory;
                VersionCode = versionCode;
            }
        }
    }
}
