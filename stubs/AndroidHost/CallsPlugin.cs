// Stand-in for the calls plugin, another app ("com.oblatix.cyvetor.plugins.calls"): its service answers the app's
// calls query from the call-log rows the host added, as CallLogEntryDto records in JSON, through the ResultReceiver
// the app sends with the intent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.StandIn;
using CyveTor.Plugins.Common;
using Newtonsoft.Json;

namespace CyveTor.StandIn.Host
{
    public static class CallsPlugin
    {
        public const string PackageName = "com.oblatix.cyvetor.plugins.calls";
        public const string Action = "com.oblatix.cyvetor.plugins.calls.calllogservice.calls";

        public static void Install()
        {
            var package = new PackageInfo { PackageName = PackageName, VersionName = "1.0", VersionCode = 1, ApplicationInfo = new ApplicationInfo { PackageName = PackageName, Label = "CyveTor Calls" } };
            package.Services.Add((Action, PackageName + ".CallLogService"));
            lock (PackageManager.Installed) PackageManager.Installed[PackageName] = package;
            lock (Device.ExternalServices) Device.ExternalServices[PackageName] = Answer;
        }

        static void Answer(Intent intent)
        {
            var receiver = (ResultReceiver)intent.Extras.Get("ResultReceiver");
            var from = intent.Extras.GetLong(PluginServiceParameterNames.FromTimestampParameterName, long.MinValue);
            var to = intent.Extras.GetLong(PluginServiceParameterNames.ToTimestampParameterName, long.MaxValue);
            List<Dictionary<string, object>> rows;
            lock (ContentResolver.CallLogRows) rows = ContentResolver.CallLogRows.ToList();
            var calls = rows
                .Where(r => Convert.ToInt64(r[CallLog.Calls.Date]) >= from && Convert.ToInt64(r[CallLog.Calls.Date]) <= to)
                .Select(r => new
                {
                    Number = (string)r[CallLog.Calls.Number],
                    NormalizedNumber = r.TryGetValue(CallLog.Calls.NormalizedNumber, out var normalized) ? (string)normalized : null,
                    ContactName = (string)r.GetValueOrDefault(CallLog.Calls.CachedName) ?? ContactName((string)r[CallLog.Calls.Number]),
                    Duration = Convert.ToInt32(r[CallLog.Calls.Duration]),
                    Type = (CallType)Convert.ToInt32(r[CallLog.Calls.Type]),
                    StartTimestamp = Convert.ToInt64(r[CallLog.Calls.Date])
                });
            var result = new Bundle();
            result.PutString(PluginServiceParameterNames.ResultParameterName, JsonConvert.SerializeObject(calls));
            receiver.Send(PluginServiceParameterNames.SuccessResultCode, result);
        }

        static string ContactName(string number)
        {
            lock (ContentResolver.ContactRows)
                return ContentResolver.ContactRows.FirstOrDefault(r => (string)r[ContactsContract.PhoneLookup.Number] == number)?[ContactsContract.PhoneLookup.DisplayName] as string;
        }
    }
}
