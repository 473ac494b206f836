using Android.App;
using Android.Database;
using Android.Provider;
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
    public class CallLogQuery
    {
        private static readonly global::Android.Net.Uri Uri = CallLog.Calls.ContentUri;
        private static readonly string[] Projection =
        {
            CallLog.Calls.Number,
            CallLog.Calls.NormalizedNumber,
            CallLog.Calls.CachedName,
            CallLog.Calls.Duration,
            CallLog.Calls.Type,
            CallLog.Calls.Date
        };
        /// <summary>
        /// The IN list takes its numbers from the CallType values, so it matches the provider's
        /// type codes only while those enum values do.
        /// </summary>
        private static readonly string CallTypeInClause = "type IN (" + (int)CallType.Incoming + ", " + (int)CallType.Missed + ", " + (int)CallType.Outgoing + ")";
        private static readonly string DurationClause = "duration > 0";
        private static readonly string Selection = $"{CallTypeInClause} AND {DurationClause}";
        private static readonly string SortOrder = "date DESC";

        /// <summary>
        /// The query runs on the first MoveNext. The cursor closes in finally when enumeration ends
        /// or the enumerator is disposed. Calls overlapping the window are kept.
        /// </summary>
        public static IEnumerable<CallLogEntry> GetCallLogs(DateTime? minCallEndTime, DateTime? maxCallEndTime, bool excludeNoDurationCalls = true)
        {
            // Without the duration filter, only the type clause applies.
            ICursor cursor = Application.Context.ContentResolver.Query(Uri, Projection, excludeNoDurationCalls ? Selection : CallTypeInClause, null, SortOrder);
            try
            {
                if (cursor == null)
                    yield break;

                if (!cursor.MoveToFirst())
                    yield break;

                do
                {
                    CallLogEntry callLogEntry = CallLogEntry.CreateFromRowCursor(cursor);

                    // The call's end is its start plus its duration. Example: a start of 10:00:00
                    // and 90 s give 10:01:30, which survives a minimum of 10:01:00.
                    if (minCallEndTime != null && callLogEntry.StartUtcTime.Add(TimeSpan.FromSeconds(callLogEntry.Duration)) < minCallEndTime)
                        continue;

                    if (maxCallEndTime != null && callLogEntry.StartUtcTime > maxCallEndTime)
                        continue;

                    // Missed calls pass the SQL type filter but are dropped here.
                    if (excludeNoDurationCalls && callLogEntry.Type == CallType.Missed)
                        continue;

                    if (excludeNoDurationCalls && callLogEntry.Duration <= 0)
                        continue;

                    yield return callLogEntry;
                }
                while (cursor.MoveToNext());
            }
            finally
            {
                cursor?.Close();
                cursor?.Dispose();
            }
        }
    }
}
