using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    /// <summary>
    /// Creates, pulls and deletes the local-store timelines as the generic invalidator does.
    /// </summary>
    public class QueryableLocalStoreTimelineInvalidator : AbstractGenericTimelineInvalidator
    {
        public QueryableLocalStoreTimelineInvalidator(GlobalAppSettings appSettings, ITimelineService timelineService, IRemoteTimelineConfigurator remoteTimelineConfigurator, IDeviceInfoReader deviceInfoReader)
            : base(appSettings, timelineService, remoteTimelineConfigurator, deviceInfoReader)
        {
        }
    }
}
