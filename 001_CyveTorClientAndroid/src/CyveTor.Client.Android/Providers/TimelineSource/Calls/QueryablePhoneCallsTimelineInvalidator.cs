using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls.LegacyUpgrade;
using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Synchronization;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
  public class QueryablePhoneCallsTimelineInvalidator : AbstractGenericTimelineInvalidator
  {
    private readonly GlobalAppSettings appSettings;
    private readonly LegacyCallTimelineUpgrader legacyCallTimelineUpgrader;

    public QueryablePhoneCallsTimelineInvalidator(
      GlobalAppSettings appSettings,
      ITimelineService timelineService,
      IRemoteTimelineConfigurator remoteTimelineConfigurator,
      IDeviceInfoReader deviceInfoReader,
      LegacyCallTimelineUpgrader legacyCallTimelineUpgrader)
      : base(appSettings, timelineService, remoteTimelineConfigurator, deviceInfoReader)
    {
      this.appSettings = appSettings;
      this.legacyCallTimelineUpgrader = legacyCallTimelineUpgrader;
    }

    protected override async Task<string> PullRemoteLegacyTimelineAsync(
      V3TimelineResource remoteTimeline,
      CancellationToken cancellationToken)
    {
      SettingsServer server = this.appSettings.GetSnapshot().GetServer();
      string timelineKey = await this.legacyCallTimelineUpgrader.MigrateLegacyCallTimelineAsync(remoteTimeline.TimelineKey, null, server, cancellationToken).ConfigureAwait(false);
      if (timelineKey == null)
      {
        this.legacyCallTimelineUpgrader.StoreRemoteLegacyTimelineKey(null);
        this.legacyCallTimelineUpgrader.StoreLocalLegacyTimelineKey(null);
        throw new ArgumentException("Legacy call timeline migration returned no timeline key.");
      }
      return timelineKey;
    }
  }
}
