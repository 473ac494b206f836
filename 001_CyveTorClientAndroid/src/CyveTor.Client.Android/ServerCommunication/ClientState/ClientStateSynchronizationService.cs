/*
 * Gathers the device environment and the current stopwatch's tags, notes and start time into one
 * client state resource, then posts it to the server named in the global settings.
 * SynchronizeAsync starts at most one run at a time under a lock, and concurrent callers get the
 * same task back. A continuation clears the task and token source once the run ends, so the next
 * call starts a new run. CancelSynchronization signals the token of the active run. Any exception
 * in a run is swallowed, including cancellation and a failed response, so the returned task
 * completes without a fault.
 */
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Profiling;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.ServerCommunication.V2.Resources;
using CyveTor.Client.Synchronization;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Android.ServerCommunication.ClientState
{
    public class ClientStateSynchronizationService
    {
        private readonly GlobalAppSettings _globalAppSettings;
        private readonly IDeviceInfoReader _deviceInfoReader;
        private readonly StopwatchState _stopwatchState;
        private readonly ServerHttpClientFactory _serverHttpClientFactory;
        private readonly IObserver<ClientStateSynchronizationStatusChanged> _statusChangedObserver;
        /// <summary>
        /// Guards _synchronizationTask and _cancellationTokenSource together, so SynchronizeAsync,
        /// its continuation and CancelSynchronization always see both fields set or both null.
        /// </summary>
        private readonly object _synchronizationLock = new object();
        private Task _synchronizationTask;
        private CancellationTokenSource _cancellationTokenSource;

        public ClientStateSynchronizationService(
            GlobalAppSettings globalAppSettings,
            IDeviceInfoReader deviceInfoReader,
            StopwatchState stopwatchState,
            ServerHttpClientFactory serverHttpClientFactory,
            IObserver<ClientStateSynchronizationStatusChanged> statusChangedObserver)
        {
            _globalAppSettings = globalAppSettings;
            _deviceInfoReader = deviceInfoReader;
            _stopwatchState = stopwatchState;
            _serverHttpClientFactory = serverHttpClientFactory;
            _statusChangedObserver = statusChangedObserver;
        }

        public Task SynchronizeAsync()
        {
            lock (_synchronizationLock)
            {
                // While a run is in progress, callers share its task instead of starting a second
                // upload.
                if (_synchronizationTask == null)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    _synchronizationTask = SynchronizeInternalAsync(_cancellationTokenSource.Token);

                    // The continuation is not part of the returned task, so a caller arriving just
                    // after that task finishes may get the same completed task back until this
                    // cleanup has taken the lock.
                    _synchronizationTask.ContinueWith(x =>
                    {
                        lock (_synchronizationLock)
                        {
                            _synchronizationTask = null;
                            _cancellationTokenSource.Dispose();
                            _cancellationTokenSource = null;
                        }
                    });
                }

                return _synchronizationTask;
            }
        }

        public void CancelSynchronization()
        {
            lock (_synchronizationLock)
            {
                // Null when no run is active, so cancelling then does nothing.
                if (_cancellationTokenSource == null)
                {
                    return;
                }

                _cancellationTokenSource.Cancel();
            }
        }

        private async Task SynchronizeInternalAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Like the other cancellation checks, this throw ends the run and is swallowed by
                // the catch below.
                cancellationToken.ThrowIfCancellationRequested();

                using (Profiler.NewTask(ProfilerId.ServerSync))
                {
                    // Null when there is no current stopwatch instance, and then the state is sent
                    // without a stopwatch section.
                    var stopwatch = _stopwatchState.CurrentStopwatchInstance?.Context;

                    var clientState = await ReadClientStateAsync(stopwatch, cancellationToken).ConfigureAwait(false);

                    await PublishClientStateAsync(clientState, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async Task PublishClientStateAsync(ClientStateResource clientState, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (Profiler.NewTask(ProfilerId.ServerSync, null))
            {
                var settings = _globalAppSettings.GetSnapshot().GetServer();
                // With no server settings, no URL, or sync paused, nothing is sent and the run
                // ends normally.
                if (settings == null || settings.Url == null || settings.IsSyncPaused)
                {
                    return;
                }

                using (var serverHttpClient = _serverHttpClientFactory.CreateHttpClient(settings.Url, settings.Credentials, settings.DefaultRequestHeaders))
                {
                    // Checked again after the client is created, so a cancel that arrives during
                    // setup stops the run before the request goes out.
                    cancellationToken.ThrowIfCancellationRequested();

                    var response = await serverHttpClient.PublishClientStateAsync(clientState, cancellationToken).ConfigureAwait(false);

                    // A non-success status throws here, and SynchronizeInternalAsync swallows it
                    // like any other error.
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        private async Task<ClientStateResource> ReadClientStateAsync(StopwatchContext stopwatch, CancellationToken cancellationToken)
        {
            var deviceInfo = await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);

            var systemInfo = SystemInfo.Current;
            // The environment combines system and device info. The resource takes the version, ID
            // and device fields from it, and the operating system fields from systemInfo directly.
            var systemEnv = SystemEnvironment.CreateCurrent(SystemInfo.Current, deviceInfo);

            StopwatchStateResource stopwatchState = null;
            if (stopwatch != null)
            {
                // Built only for a running stopwatch. Null notes become an empty string, but tags
                // and start time are copied as they are.
                stopwatchState = new StopwatchStateResource
                {
                    Tags = stopwatch.GetTagNames(),
                    Notes = stopwatch.Notes ?? string.Empty,
                    StartTime = stopwatch.StartTime,
                };
            }

            return new ClientStateResource
            {
                ClientEnvironment = new ClientEnvironmentResource
                {
                    ApplicationName = systemInfo.ApplicationName,
                    ApplicationVersion = systemEnv.ApplicationVersion,
                    DatabaseId = systemEnv.EnvironmentId,
                    DeviceName = systemEnv.DeviceName,
                    DeviceSystemName = systemEnv.DeviceSystemName,
                    OperatingSystem = systemInfo.OperatingSystem,
                    OperatingSystemVersion = systemInfo.OperatingSystemVersion.ToString(),
                    OperatingSystemPlatform = systemInfo.Platform,
                    DotNetVersion = systemEnv.DotNet,
                    DeviceAddress = systemEnv.DeviceAddress,
                },
                StopwatchState = stopwatchState,
            };
        }
    }
}
