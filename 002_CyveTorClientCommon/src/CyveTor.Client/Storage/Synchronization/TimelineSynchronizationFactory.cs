using CyveTor.Client.ServerCommunication;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Storage.Synchronization
{
    public class TimelineSynchronizationFactory
    {
        private readonly ITimelineService _timelineService;
        private readonly ServerHttpClientFactory _serverHttpClientFactory;
        private readonly IDeviceInfoReader _deviceInfoReader;

        public TimelineSynchronizationFactory(ITimelineService timelineService, ServerHttpClientFactory serverHttpClientFactory, IDeviceInfoReader deviceInfoReader)
        {
            _timelineService = timelineService;
            _serverHttpClientFactory = serverHttpClientFactory;
            _deviceInfoReader = deviceInfoReader;
        }

        public ILocalTimelineSynchronizationDatabase CreateLocal(SettingsServerTimeline serverTimeline) => new LocalTimelineSynchronizationDatabase(_timelineService, _deviceInfoReader, serverTimeline);

        public IRemoteTimelineSynchronizationDatabase CreateRemote(SettingsServer server, SettingsServerTimeline serverTimeline) => new RemoteTimelineSynchronizationDatabase(_serverHttpClientFactory, _deviceInfoReader, server, serverTimeline);

        public TimelineSynchronizationHandler CreateHandler(SettingsServer server, SettingsServerTimeline serverTimeline) => new TimelineSynchronizationHandler(serverTimeline);
    }
}
