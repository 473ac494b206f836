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
      ApplicationLog.WriteDebug(string.Format("QueryablePhoneCallsTimelineSource.Query({0},{1})", (object) lastUpdateTime, (object) utcNow), Array.Empty<object>());
      DateTime? nullable;
      if (!lastUpdateTime.HasValue)
      {
        nullable = new DateTime?();
      }
      else
      {
        DateTime valueOrDefault = lastUpdateTime.GetValueOrDefault();
        nullable = new DateTime?(valueOrDefault.AddSeconds(1.0));
      }
      return (IEnumerable<object>) CallLogQuery.GetCallLogs(nullable, new DateTime?(utcNow), true).Select<CallLogEntry, QueriedActivity>((Func<CallLogEntry, QueriedActivity>) (t =>
      {
        string str = t.NormalizedNumber ?? t.Number;
        string description;
        if (t.ContactName == null)
        {
          description = str ?? string.Empty;
        }
        else
        {
          description = t.ContactName + "\r\nOn the phone: " + str + ".";
        }
        return new QueriedActivity(
          string.Format("{0} {1}", (object) (t.Type == CallType.Missed ? "Missed" : (t.Type != CallType.Incoming ? "Dialed" : "Called")), (object) description),
          new QueriedActivityIdentifier(str, description),
          true,
          t.StartUtcTime,
          t.StartUtcTime.AddSeconds((double) t.Duration));
      }));
    }
  }
}
