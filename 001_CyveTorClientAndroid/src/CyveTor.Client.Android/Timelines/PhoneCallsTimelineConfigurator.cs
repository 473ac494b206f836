using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Providers.TimelineSource;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Android.Timelines.ServerTagTimeline.Events;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Android.Timelines
{
	public class PhoneCallsTimelineConfigurator
	{
		private readonly GlobalAppSettings globalAppSettings;
		private readonly QueryableTimelineService queryableTimelineService;
		private readonly TimelineSynchronizationScheduler synchronizationScheduler;
		private readonly ChangeLogSchema schema;
		private readonly string serverTimelineKey;

		public PhoneCallsTimelineConfigurator(GlobalAppSettings globalAppSettings, QueryableTimelineService queryableTimelineService, TimelineSynchronizationScheduler synchronizationScheduler)
		{
			this.globalAppSettings = globalAppSettings;
			this.queryableTimelineService = queryableTimelineService;
			this.synchronizationScheduler = synchronizationScheduler;
			this.schema = ChangeLogSchemas.PhoneCalls;
			this.serverTimelineKey = TimelineHome.Device;
		}

		public ChangeLogSchema[] ConfigureSettings(IGlobalAppSettingsUpdater updater)
		{
			var localStoreTimelines = updater.GetLocalStoreTimelines().Concat(new LocalStoreTimeline[]
			{
				LocalStoreTimeline.Create(this.schema.Type.Name)
			}).ToArray();
			updater.SetLocalStoreTimelines(localStoreTimelines);
			var server = updater.GetServer();
			var timelines = server.Timelines.Append(new SettingsServerTimeline(this.schema.Type.Name, this.serverTimelineKey)).ToArray();
			updater.SetServer(server.SetTimelines(timelines));
			return new ChangeLogSchema[]
			{
				this.schema
			};
		}

		public async Task StartTrackingAsync(CancellationToken cancellationToken)
		{
			using (var updater = await globalAppSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
			{
				ConfigureSettings(updater);
				await updater.CommitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			queryableTimelineService.InvalidateQueryableTimelineCacheAsync(new TimelineInitializedEvent[]
			{
				new TimelineInitializedEvent(new TimelineInfo(schema, null, null))
			}, false, CancellationToken.None).ContinueWith(OnCacheInvalidated, cancellationToken).Forget();
		}

		public async Task StopTrackingAsync(CancellationToken cancellationToken)
		{
			using (var updater = await globalAppSettings.GetUpdaterAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
			{
				var localStoreTimelines = updater.GetLocalStoreTimelines();
				var remainingLocalStoreTimelines = LocalStoreTimelineHelper.RemoveLocalStoreTimeline(localStoreTimelines,
					LocalStoreTimeline.Create(this.schema.Type.Name));
				updater.SetLocalStoreTimelines(remainingLocalStoreTimelines);
				var server = updater.GetServer();
				var timelines = server.Timelines.RemoveServerTimeline(new SettingsServerTimeline(this.schema.Type.Name, this.serverTimelineKey));
				updater.SetServer(server.SetTimelines(timelines));
				await updater.CommitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			queryableTimelineService.InvalidateQueryableTimelineCacheAsync(new TimelineInitializedEvent[]
			{
				new TimelineInitializedEvent(new TimelineInfo(this.schema, null, null))
			}, false, CancellationToken.None).Forget();
		}

		private void OnCacheInvalidated(Task task)
		{
			if (!task.IsFaulted)
			{
				synchronizationScheduler.Schedule();
			}
		}
	}
}
