using System;
using System.Collections.Generic;
using System.Threading;
using CyveTor.Client.Common.Providers.TimelineSource;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    public class QueryableLocalStoreTimelineSource : IQueryableTimelineSource
    {
        private readonly QueryableLocalStoreTimelinePublisher _publisher;

        public QueryableLocalStoreTimelineSource(QueryableLocalStoreTimelinePublisher publisher)
        {
            _publisher = publisher;
        }

        public IEnumerable<object> Query(IQueryableTimelineUpdateState updateState, DateTime? minActivityEndTime, DateTime maxActivityEndTime, CancellationToken cancellationToken)
        {
            return _publisher.GetPublished(minActivityEndTime, maxActivityEndTime);
        }
    }
}
