using System;
using System.Collections.Generic;
using System.Linq;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Tracker.EventTracking;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    /// <summary>
    /// Keeps the activities the tracker publishes until the local-store timelines are updated with them.
    /// </summary>
    public class QueryableLocalStoreTimelinePublisher : IEventPublisher
    {
        private readonly List<QueriedActivity> _activities = new List<QueriedActivity>();

        public void Publish(QueriedActivity activity)
        {
            lock (_activities)
                _activities.Add(activity);
        }

        public QueriedActivity[] GetPublished(DateTime? minActivityEndTime, DateTime maxActivityEndTime)
        {
            lock (_activities)
                return _activities.Where(a => (minActivityEndTime == null || a.EndUtcTime > minActivityEndTime) && a.EndUtcTime <= maxActivityEndTime).ToArray();
        }
    }
}
