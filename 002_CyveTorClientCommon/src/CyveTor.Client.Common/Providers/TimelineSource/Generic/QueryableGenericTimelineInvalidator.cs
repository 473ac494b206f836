/*
 * Declares a timeline invalidator with no behaviour of its own: its only constructor passes the
 * app settings, timeline service, remote timeline configurator and device info reader unchanged to
 * AbstractGenericTimelineInvalidator, so any work happens in that base class.
 */
using CyveTor.Client.Tracker.Storage;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
  public class QueryableGenericTimelineInvalidator :
    AbstractGenericTimelineInvalidator
  {
    #region Constructors

    public QueryableGenericTimelineInvalidator(
      GlobalAppSettings appSettings,
      ITimelineService timelineService,
      IRemoteTimelineConfigurator remoteTimelineConfigurator,
      IDeviceInfoReader deviceInfoReader
      ) :
      base(
        appSettings,
        timelineService,
        remoteTimelineConfigurator,
        deviceInfoReader
      )
    {
    }

    #endregion
  }
}
