using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    /// <summary>
    /// Writes the local-store timelines' activities as the generic writer does.
    /// </summary>
    public class QueryableLocalStoreTimelineWriter : QueryableGenericTimelineWriter
    {
        public QueryableLocalStoreTimelineWriter(ITimelineService timelineService, IDeviceInfoReader deviceInfoReader, ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler)
            : base(timelineService, deviceInfoReader, commitingPropertyUpdatesHandler)
        {
        }
    }
}
