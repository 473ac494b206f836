using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Android.Providers.Plugins.Calls;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
  public class QueryablePhoneCallsTimeline : IQueryableTimeline
  {
    private readonly IQueryableTimelineSource timelineSource;
    private readonly IQueryableTimelineWriter timelineWriter;
    private readonly QueryablePhoneCallsTimelineInvalidator timelineInvalidator;

    public QueryablePhoneCallsTimeline(
      QueryablePhoneCallsPluginTimelineSource timelineSource,
      QueryableGenericTimelineWriter timelineWriter,
      QueryablePhoneCallsTimelineInvalidator timelineInvalidator)
    {
      this.timelineSource = timelineSource;
      this.timelineWriter = timelineWriter;
      this.timelineInvalidator = timelineInvalidator;
    }

    private ChangeLogSchema GetTrackedSchemaInternal()
    {
      return ChangeLogSchemas.PhoneCalls;
    }

    private ChangeLogSchema[] GetTrackedSchemasInternal()
    {
      return new ChangeLogSchema[1]
      {
        this.GetTrackedSchemaInternal()
      };
    }

    public Task<string[]> InvalidateAsync(
      global::Shared.Storage.Timelines.Timeline[] localTimelines,
      ChangeLogSchema[] trackedSchemas,
      CancellationToken cancellationToken)
    {
      return this.timelineInvalidator.InvalidateAsync(localTimelines, trackedSchemas, this.GetTrackedSchemasInternal(), true, cancellationToken);
    }

    public async Task<IQueryableTimelineUpdateState> BeforeUpdateAsync(
      string[] timelineKeys,
      DateTime updateStartUtcTime,
      CancellationToken cancellationToken)
    {
      return await this.timelineWriter.PrepareAsync(timelineKeys, updateStartUtcTime, cancellationToken).ConfigureAwait(false);
    }

    public async Task UpdateAsync(
      IQueryableTimelineUpdateState updateState,
      DateTime? lastActivityUtcTime,
      CancellationToken cancellationToken)
    {
      IEnumerable<object> activities = this.timelineSource.Query(updateState, lastActivityUtcTime, updateState.UpdateStartUtcTime, cancellationToken).ToArray<object>();
      await this.timelineWriter.FlushAsync(updateState, lastActivityUtcTime, activities, cancellationToken).ConfigureAwait(false);
    }
  }
}
