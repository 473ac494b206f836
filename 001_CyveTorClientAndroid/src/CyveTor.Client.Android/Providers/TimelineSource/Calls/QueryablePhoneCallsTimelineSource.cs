using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Provider;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Common.Providers.TimelineSource;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
  public class QueryablePhoneCallsTimelineSource : IQueryableTimelineSource
  {
    public IEnumerable<object> Query(
      IQueryableTimelineUpdateState updateState,
      DateTime? lastUpdateTime,
      DateTime utcNow,
      CancellationToken cancellationToken)
    {
      ApplicationLog.WriteDebug(string.Format("QueryablePhoneCallsTimelineSource.Query({0},{1})", lastUpdateTime, utcNow), Array.Empty<object>());
      DateTime? from = lastUpdateTime?.AddSeconds(1.0);
      return CallLogQuery.GetCallLogs(from, utcNow, true).Select(t =>
      {
        string number = t.NormalizedNumber ?? t.Number;
        string description;
        if (t.ContactName == null)
        {
          description = number ?? string.Empty;
        }
        else
        {
          description = t.ContactName + "\r\nOn the phone: " + number + ".";
        }
        return new QueriedActivity(
          string.Format("{0} {1}", t.Type == CallType.Missed ? "Missed" : (t.Type != CallType.Incoming ? "Dialed" : "Called"), description),
          new QueriedActivityIdentifier(number, description),
          true,
          t.StartUtcTime,
          t.StartUtcTime.AddSeconds(t.Duration));
      });
    }
  }
}
