using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.StandIn;
using Android.Views;
using CyveTor.Shared.Android.Configuration.Helpers;
using CyveTor.Shared.Android.Monitors;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Monitors;
using Xunit;

namespace CyveTor.Tests.Shared
{
    [Collection(nameof(AndroidDevice))]
    public class MonitorAndSettingsTests
    {
        [Fact]
        public void BroadcastsBecomeConnectionScreenAndLockEvents()
        {
            var connections = new List<ConnectionStatusChanged>();
            var screens = new List<ScreenUsageChanged>();
            var locks = new List<ScreenLockedStateChanged>();
            var connectionSubject = new Subject<ConnectionStatusChanged>();
            var screenSubject = new Subject<ScreenUsageChanged>();
            var lockSubject = new Subject<ScreenLockedStateChanged>();
            connectionSubject.Subscribe(connections.Add);
            screenSubject.Subscribe(screens.Add);
            lockSubject.Subscribe(locks.Add);
            Device.ActiveNetwork = new NetworkInfo(ConnectivityType.Wifi, true);
            Device.ScreenInteractive = true;
            var unmonitored = Device.SendBroadcast(new Intent(Intent.ActionUserPresent));
            var monitor = new AndroidSystemEventMonitor(screenSubject, lockSubject, connectionSubject);
            monitor.StartListening();
            screens.Clear();
            locks.Clear();

            var lost = new Intent(ConnectivityManager.ConnectivityAction);
            lost.PutExtra("networkInfo", new NetworkInfo(ConnectivityType.Mobile, false));
            Device.SendBroadcast(lost);
            Device.SendBroadcast(new Intent(Intent.ActionScreenOff));
            Device.SendBroadcast(new Intent(Intent.ActionScreenOn));
            Device.SendBroadcast(new Intent(Intent.ActionUserPresent));
            monitor.StopListening();
            monitor.StopListening();

            var change = Assert.Single(connections);
            Assert.Equal(ConnectionStatus.Wifi, change.OldStatus);
            Assert.Equal(ConnectionStatus.Disconnected, change.NewStatus);
            Assert.Equal(new[] { ScreenState.Off, ScreenState.On }, screens.ConvertAll(s => s.NewStatus));
            Assert.Equal(new[] { true, false }, locks.ConvertAll(l => l.IsLocked));

            monitor.StartListening();
            Device.SendBroadcast(lost);
            Assert.Equal(2, connections.Count);
            monitor.Dispose();
            Assert.Equal(unmonitored, Device.SendBroadcast(new Intent(Intent.ActionUserPresent)));
        }

        [Fact]
        public void ConnectionValidatorTellsACompleteOAuthConnectionFromAnIncompleteOne()
        {
            Assert.True(ConnectionValidator.Validate("https://server", "user", null, "access", null));
            Assert.True(ConnectionValidator.Validate("https://server", "user", "", null, "refresh"));
            Assert.False(ConnectionValidator.Validate("https://server", "user", "password", "access", null));
            Assert.False(ConnectionValidator.Validate("https://server", " ", null, "access", null));
            Assert.False(ConnectionValidator.Validate(null, "user", null, "access", null));
        }

        [Fact]
        public async Task ACommittedSettingSurvivesAReloadOfTheStore()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.json");
            var settings = new GlobalAppSettings(file);
            IGlobalAppSettingsSnapshot published = null;
            settings.Subscribe(s => published = s);

            using (var updater = await settings.GetUpdaterAsync(CancellationToken.None))
            {
                updater.Update("server.url", "https://server");
                Assert.Null(settings.GetSnapshot().Get<string>("server.url"));
                await updater.CommitAsync(CancellationToken.None);
            }

            Assert.Equal("https://server", published.Get<string>("server.url"));
            Assert.Equal("https://server", new GlobalAppSettings(file).GetSnapshot().Get<string>("server.url"));
        }
    }
}
