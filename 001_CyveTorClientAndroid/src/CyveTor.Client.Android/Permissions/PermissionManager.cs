/*
 * Links app features to the Android runtime permissions they need. It reports which of those
 * permissions are denied, and maps them back to the features and display names they affect. It
 * also checks the usage-stats app op through AppOpsManager. The set of enabled features is worked
 * out from what the injected TimelineProvider currently holds.
 */
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;

namespace CyveTor.Client.Android.Permissions
{
    public class PermissionManager
    {
        private readonly TimelineProvider timelineProvider;
        private readonly AppOpsManager appOpsManager;

        public PermissionManager(TimelineProvider timelineProvider)
        {
            this.timelineProvider = timelineProvider;
            // The AppOpsManager is fetched once, from the application context, and reused for
            // every usage-stats check.
            appOpsManager = (AppOpsManager)Application.Context.GetSystemService(Context.AppOpsService);
        }

        /// <summary>
        /// Only these three features have entries. Passing any other feature, such as None, to a
        /// method that indexes this map throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<CyveTorFeature, string[]> featurePermissionMap = new Dictionary<CyveTorFeature, string[]>
        {
            {
                CyveTorFeature.Datalogger, new[]
                {
                    Manifest.Permission.AccessCoarseLocation,
                    Manifest.Permission.AccessFineLocation
                }
            },
            {
                CyveTorFeature.Places, new[]
                {
                    Manifest.Permission.AccessCoarseLocation,
                    Manifest.Permission.AccessFineLocation
                }
            },
            {
                CyveTorFeature.ActivityTracker, new[]
                {
                    Manifest.Permission.ActivityRecognition
                }
            }
        };

        /// <summary>
        /// Field initializers run before the constructor, so these localized names are read once
        /// per instance. None maps to the literal app name.
        /// </summary>
        private readonly Dictionary<CyveTorFeature, string> featureNameMap = new Dictionary<CyveTorFeature, string>
        {
            {
                CyveTorFeature.None,
                "CyveTor"
            },
            {
                CyveTorFeature.Datalogger,
                Strings.GetString(6309)
            },
            {
                CyveTorFeature.Places,
                Strings.GetString(6307)
            },
            {
                CyveTorFeature.ActivityTracker,
                Strings.GetString(6310)
            }
        };

        public bool GetUsageStatsPermission()
        {
            AppOpsManager appOps = appOpsManager;
            string opString = Strings.GetString(22654);
            int uid = Process.MyUid();
            Context context = Application.Context;
            // The app op is checked for this process's uid and package. Any mode other than
            // Allowed returns false.
            return appOps.CheckOpNoThrow(opString, uid, context.PackageName) == AppOpsManagerMode.Allowed;
        }

        public Intent GetEnableUsageStatsPermissionIntent()
        {
            Intent intent = new Intent(Strings.GetString(22662));
            // NewTask lets the intent start from a non-activity context. ClearTop reuses an
            // existing instance of the target.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            return intent;
        }

        /// <summary>
        /// Evaluation is lazy, so the timelines are checked again on each enumeration. Datalogger
        /// and Places both depend on LocationsTimeline, so they are always reported together.
        /// </summary>
        public IEnumerable<CyveTorFeature> GetEnabledFeatures()
        {
            if (timelineProvider.LocationsTimeline != null)
                yield return CyveTorFeature.Datalogger;
            if (timelineProvider.LocationsTimeline != null)
                yield return CyveTorFeature.Places;
            if (timelineProvider.LocalStoreTimelines.Any())
                yield return CyveTorFeature.ActivityTracker;
        }

        public bool GetPermissions(params CyveTorFeature[] features)
        {
            // Returns true only when no listed feature has a denied permission. An empty argument
            // list returns true.
            return features.All(feature => GetMissingPermissions(featurePermissionMap[feature]).Any() == false);
        }

        public string[] GetMissingPermissions(params CyveTorFeature[] features)
        {
            // Distinct drops overlaps. For example, Datalogger plus Places needs two location
            // permissions to check, not four.
            string[] requiredPermissions = features.SelectMany(feature => featurePermissionMap[feature]).Distinct().ToArray();
            return GetMissingPermissions(requiredPermissions);
        }

        public string[] GetMissingPermissions(string[] requiredPermissions)
        {
            // A permission counts as missing only when the check returns Denied.
            return requiredPermissions.Where(permission => ContextCompat.CheckSelfPermission(Application.Context.ApplicationContext, permission) == Permission.Denied).ToArray();
        }

        public IEnumerable<(CyveTorFeature feature, string[] permissions)> GetAffectedFeatureList(string[] missingPermissions)
        {
            foreach (KeyValuePair<CyveTorFeature, string[]> featurePermission in featurePermissionMap)
            {
                // For example, if only fine location is missing, Datalogger and Places each yield
                // it, and ActivityTracker is skipped.
                string[] perms = missingPermissions.Where(permission => featurePermission.Value.Contains(permission)).ToArray();
                if (perms.Any())
                    yield return (featurePermission.Key, perms);
            }
        }

        public IEnumerable<string> GetAffectedFeatureNameList(string[] missingPermissions)
        {
            // A feature appears once for each map entry it has, however many of its permissions
            // are missing.
            return GetAffectedFeatureList(missingPermissions).Select(affected => GetFeatureName(affected.feature));
        }

        public string GetFeatureName(CyveTorFeature feature)
        {
            return featureNameMap[feature];
        }
    }
}
