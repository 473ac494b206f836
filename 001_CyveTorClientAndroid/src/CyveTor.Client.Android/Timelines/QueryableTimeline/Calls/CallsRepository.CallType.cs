using System;
using Android.Provider;
using Shared.Storage.Reporting.ActivityReport;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Calls
{
    public partial class CallsRepository
    {
        /// <summary>
        /// The type of a call: the first word of its activity's name.
        /// </summary>
        public static CallType GetCallType(ActivityReportActivity activity)
        {
            return Enum.TryParse(activity.Name?.Split(' ')[0], out CallType callType) ? callType : CallType.Incoming;
        }
    }
}
