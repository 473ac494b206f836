namespace Oblatix.CyveTor.Shared.SystemInformation
{
    using System;

    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Java.Lang;

    /// <summary>
    /// Ootb OperatingSystem is not enough.
    /// </summary>
    public class SystemInformation
    {
        /// <summary>
        /// Gets android version number.
        /// </summary>
        public static int AndroidVersionNumber => (int)Build.VERSION.SdkInt;

        /// <summary>
        /// Gets android version number string.
        /// </summary>
        /// <returns>Android version number string.</returns>
        public static string GetAndroidVersionNumber()
        {
            string androidVersion = string.Empty;
            string version = string.Empty;
            string versionCode = string.Empty;
            try
            {
                // Each property read has its own guard, so a failure blanks only that part of the
                // string.
                androidVersion = Build.VERSION.Codename;
            }
            catch
            {
            }

            try
            {
                version = Build.VERSION.Sdk;
            }
            catch
            {
            }

            try
            {
                versionCode = AndroidVersionNumber.ToString();
            }
            catch
            {
            }

            // Example: Sdk "28", code "28" and codename "REL" give "28 (28) [REL]". A failed part
            // leaves empty text, e.g. "28 () [REL]".
            return version + " (" + versionCode + ") [" + androidVersion + "]";
        }

        /// <summary>
        /// Gets application version.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Version.</returns>
        public static Version GetApplicationVersion(Context context)
        {
            // Returns null when the lookup fails or the name is not a valid Version. Both "3" and
            // "1.2-beta" fail to parse.
            try
            {
                // http://developer.android.com/reference/android/content/pm/PackageInfo.html#versionName
                return new Version(context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Gets application version number.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Version number.</returns>
        public static string GetApplicationVersionNumber(Context context)
        {
            // "?" is returned if the lookup fails. Example: name "2.1.0" with code 45 gives "2.1.0
            // (45)".
            string version = "?";
            try
            {
                PackageInfo versionInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

                // Version name + version code.
                version = $"{versionInfo.VersionName} ({versionInfo.VersionCode})";
            }
            catch
            {
            }

            return version;
        }

        /// <summary>
        /// Gets version code.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Version code.</returns>
        public static int GetVersionCode(Context context)
        {
            // 0 is returned if the lookup fails.
            int version = 0;
            try
            {
                version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
            }
            catch
            {
            }

            return version;
        }

        /// <summary>
        /// Ootb OSArchitecture is not enough.
        /// </summary>
        /// <returns>Operating system architecture.</returns>
        public static string GetOperatingSystemArchitecture()
        {
            // Returns whatever the JVM property holds, which is null if it is unset.
            return JavaSystem.GetProperty("os.arch");
        }

        /// <summary>
        /// Ootb OperatingSystem is not enough.
        /// </summary>
        /// <returns>Operating System.</returns>
        public static string GetOperatingSystem()
        {
            return SystemInfo.Current.OperatingSystem;
        }

        /// <summary>
        /// Ootb OperatingSystem.VersionString is not enough.
        /// </summary>
        /// <returns>OperatingSystem.VersionString.</returns>
        public static string GetOperatingSystemVersion()
        {
            return System.Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// Gets manufacturer, device, model info.
        /// </summary>
        /// <returns>Manufacturer, device, model info.</returns>
        public static string GetPhoneIdentifier()
        {
            // phone manufacturer
            string manufacturer = Build.Manufacturer;

            // phone device
            string device = Build.Device.ToUpper();

            // phone model
            string model = Build.Model;

            // Avoids repeating the maker. With maker "Maker", model "Maker X1" and device "x1" the
            // result is "Maker X1 (X1)". With model "X1" it is also "Maker X1 (X1)". StartsWith is
            // case-sensitive here.
            return model.StartsWith(manufacturer) ? model + " (" + device + ")" : manufacturer + " " + model + " (" + device + ")";
        }

        /// <summary>
        /// Gets application name.
        /// </summary>
        /// <param name="applicationContext">Application context.</param>
        /// <returns>Application name.</returns>
        public static string GetApplicationName(Context applicationContext)
        {
            // This is the package name, not the user-visible label.
            return applicationContext.PackageName;
        }
    }
}
