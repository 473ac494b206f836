using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Android.Timelines;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Android.Storage.DatabaseInitialization.ApplicationSettingsUpgrade
{
  /// <summary>
  /// Startup step that moves old settings to their current form; each step clears its source key,
  /// so later starts find nothing to do.
  /// </summary>
  public class ApplicationSettingsUpgradeService : IStartupService
  {
    private readonly GlobalAppSettings _appSettings;
    private readonly PhoneCallsTimelineConfigurator _phoneCallsTimelineConfigurator;

    public ApplicationSettingsUpgradeService(GlobalAppSettings appSettings, 
      PhoneCallsTimelineConfigurator phoneCallsTimelineConfigurator)
    {
      _appSettings = appSettings;
      _phoneCallsTimelineConfigurator = phoneCallsTimelineConfigurator;
    }

    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
      await UpgradeApplicationSettings(cancellationToken).ConfigureAwait(false);

      return default;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
      return Task.FromResult(false);
    }

    public async Task UpgradeApplicationSettings(CancellationToken cancellationToken)
    {
      var globalAppSettingsSnapshot = _appSettings.GetSnapshot();

      await EnsurePhoneCallsTimeline(globalAppSettingsSnapshot, cancellationToken).ConfigureAwait(false);
      await UpdateSetting(globalAppSettingsSnapshot, cancellationToken).ConfigureAwait(false);

      // A fresh snapshot is taken here because the first one predates the commits above and would
      // miss a phone calls timeline added moments ago.
      if (!FeatureConfiguration.PhoneCallsEnabled)
        await RemovePhoneCallsTimeline(_appSettings.GetSnapshot(), cancellationToken).ConfigureAwait(false);
    }

    private async Task EnsurePhoneCallsTimeline(
      IGlobalAppSettingsSnapshot globalAppSettingsSnapshot, CancellationToken cancellationToken)
    {
      // Runs only when the stored value is exactly true; null or false leaves the timelines
      // untouched.
      if (globalAppSettingsSnapshot.Get<bool?>(Strings.GetString(21256)) != true)
        return;

      var globalAppSettingsUpdater = await _appSettings
        .GetUpdaterAsync(cancellationToken).ConfigureAwait(false);

      using (globalAppSettingsUpdater)
      {
        // Merges with the existing timelines instead of replacing them.
        var localStoreTimelines = ArrayHelper.Union(
          globalAppSettingsUpdater.GetLocalStoreTimelines(),
          new[] { LocalStoreTimeline.Create(ChangeLogSchemas.PhoneCalls.Type.Name) });

        globalAppSettingsUpdater.SetLocalStoreTimelines(localStoreTimelines);

        // Clearing the flag in the same commit keeps this step from running again.
        globalAppSettingsUpdater.Update(Strings.GetString(21256), null);

        await globalAppSettingsUpdater.CommitAsync(cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task RemovePhoneCallsTimeline(
      IGlobalAppSettingsSnapshot globalAppSettingsSnapshot, CancellationToken cancellationToken)
    {
      if (globalAppSettingsSnapshot
        .GetLocalStoreTimelines()
        .Any(x => x.SchemaName == ChangeLogSchemas.PhoneCalls.Type.Name))
      {
        await _phoneCallsTimelineConfigurator.StopTrackingAsync(cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task UpdateSetting(
      IGlobalAppSettingsSnapshot globalAppSettingsSnapshot, CancellationToken cancellationToken)
    {
      var settingValue = globalAppSettingsSnapshot
        .Get<bool?>(Strings.GetString(21279));

      if (settingValue == null)
        return;

      var globalAppSettingsUpdater = await _appSettings
        .GetUpdaterAsync(cancellationToken).ConfigureAwait(false);

      using (globalAppSettingsUpdater)
      {
        // The value is copied to its new key and the old key is cleared within one commit.
        globalAppSettingsUpdater.Update(
          Strings.GetString(19896), settingValue);

        globalAppSettingsUpdater.Update(
          Strings.GetString(21279), null);

        await globalAppSettingsUpdater.CommitAsync(cancellationToken).ConfigureAwait(false);
      }
    }
  }
}
