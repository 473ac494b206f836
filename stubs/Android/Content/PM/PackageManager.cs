// Stand-in for Android.Content.PM: the packages installed on the device, which the host adds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
        MatchAll = 0x20000
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Label { get; set; }
        public string DataDir { get; set; }
        public int Icon { get; set; }

        public string LoadLabel(PackageManager packageManager) => Label;

        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager packageManager) => new Android.Graphics.Drawables.BitmapDrawable(Icon);
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string SharedUserId { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }

        /// <summary>Actions of the services the package offers.</summary>
        public List<(string Action, string ServiceName)> Services { get; } = new List<(string, string)>();
    }

    public class ServiceInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ServiceInfo ServiceInfo { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>The packages on the device, by package name.</summary>
        public static Dictionary<string, PackageInfo> Installed { get; } = new Dictionary<string, PackageInfo>();

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            lock (Installed)
                return Installed.TryGetValue(packageName, out var info) ? info : throw new NameNotFoundException(packageName);
        }

        /// <summary>The app's launcher activity.</summary>
        public Intent GetLaunchIntentForPackage(string packageName) => new Intent(Intent.ActionMain).SetPackage(packageName);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, flags).ApplicationInfo;

        public Res.Resources GetResourcesForApplication(ApplicationInfo applicationInfo) => Res.Resources.Instance;

        public IList<ResolveInfo> QueryIntentServices(Intent intent, PackageInfoFlags flags)
        {
            lock (Installed)
                return Installed.Values
                    .Where(p => intent.Package == null || p.PackageName == intent.Package)
                    .SelectMany(p => p.Services.Where(s => s.Action == intent.Action)
                        .Select(s => new ResolveInfo { ServiceInfo = new ServiceInfo { Name = s.ServiceName, ApplicationInfo = p.ApplicationInfo } }))
                    .ToList();
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
