using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Android.App;
using Android.Runtime;
using CyveTor.Client.Android;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Permissions;
using CyveTor.Client.Android.SslCertificates;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Common.Providers.Poi;
using CyveTor.Client.Licensing;
using CyveTor.Client.Licensing.Cloud;
using CyveTor.Client.Storage.SslCertificates;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using CyveTor.Shared.Android.ServiceLocator;
using CyveTor.StandIn.Server;
using Microsoft.AppCenter.Crashes;
using Oblatix.CyveTor.Shared.AppSettings;
using SkiaSharp;
using Xunit;

namespace CyveTor.Tests.Client
{
    [Collection(nameof(AndroidDevice))]
    public class AppServicesTests
    {
        [Fact]
        public void LegacySettingsFilesAreImportedAtStartThenRemovedAndTheSettingsOutliveARestart()
        {
            using (var server = new StandInServer(0, null, null))
            {
                server.Start();
                string legacyServerFile = null;
                using (var app = new StartedApp(server, prepareDataFolder: folder =>
                {
                    File.WriteAllText(Path.Combine(folder, "DatabaseSettings.json"), "{ \"export.folder\": \"/sdcard/export\", \"database.settingsSource\": \"legacy\" }");
                    legacyServerFile = Path.Combine(folder, ".config", "Settings.xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(legacyServerFile));
                    File.WriteAllText(legacyServerFile, $"<Settings><Server><FirstValue>{server.Url}</FirstValue><SecondValue>anna</SecondValue><ThirdValue>token-1</ThirdValue></Server><CertificateFile><Value>client.pfx</Value></CertificateFile></Settings>");
                }))
                {
                    app.Host.Stop();
                    app.Host.Start();
                    var settings = app.Get<GlobalAppSettings>().GetSnapshot();
                    Assert.Equal(("/sdcard/export", null, "client.pfx"), (settings.Get<string>("export.folder"), settings.Get<string>("database.settingsSource"), settings.Get<string>("AppSettings.DataExport.SettingsTokenFileName")));
                    var imported = settings.GetServer();
                    Assert.Equal((server.Url, "anna", "rest/internal/login/getToken", "Bearer token-1"), (imported.Url, imported.Username, imported.TokenPath, imported.DefaultRequestHeaders["Authorization"]));
                    Assert.False(File.Exists(Path.Combine(app.DataFolder, "DatabaseSettings.json")) || File.Exists(legacyServerFile));
                }
            }
        }

        [Fact]
        public void ACertificateTheUserTrustedIsAcceptedAndANewTrustFailureIsReportedOnce()
        {
            using (var app = new StartedApp())
            {
                var failures = new List<SslCertificateTrustFailure>();
                app.Get<SslCertificateExceptionService>().Observe().Subscribe(failures.Add);
                X509Certificate2 certificate;
                using (var key = RSA.Create(2048))
                    certificate = new CertificateRequest("CN=cyvetor.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
                var validate = ServicePointManager.ServerCertificateValidationCallback;

                Assert.False(validate(new object(), certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
                Assert.False(validate(new object(), certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
                Assert.Equal(new[] { true, false }, failures.Select(f => f.IsNew));

                app.Get<ISslCertificateExceptionDatabase>().SaveAsync(certificate.Thumbprint, CancellationToken.None).Wait();
                Assert.True(validate(new object(), certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
            }
        }

        [Fact]
        public void ExceptionsLoggedAsCrashesReachTheCrashReportsAndUnhandledOnesAreHandled()
        {
            using (var app = new StartedApp())
            {
                var error = new InvalidOperationException("lost the timeline");
                ExceptionHelper.LogExceptionAsCrash(error);
                StartedApp.WaitFor(() => Crashes.TrackedErrors.Contains(error));
                Assert.True(AndroidEnvironment.Raise(new Exception("thrown on the Java side")));
            }
        }

        [Fact]
        public void TheLicenceIsSavedKeptAcrossARestartAndDeleted()
        {
            using (var app = new StartedApp())
            {
                Assert.Null(License.Current);
                app.Get<ICloudLicenseService>().SaveLicense("CyveTor", "KEY-1", "token");
                Assert.Equal("KEY-1", License.Current.LicenseKey);

                app.Host.Stop();
                License.Current = null;
                app.Host.Start();
                Assert.Equal(("KEY-1", "token"), (License.Current.LicenseKey, License.Current.Token));

                app.Get<CyveTor.Client.Android.Licensing.ILicenseService>().DeleteLicense();
                Assert.Null(License.Current);
            }
        }

        [Fact]
        public void MissingPermissionsAreToldPerFeatureFromWhatWasGranted()
        {
            using (var app = new StartedApp())
            {
                var permissions = app.Get<PermissionManager>();
                app.Run("grant android.permission.ACCESS_FINE_LOCATION");

                Assert.Equal(new[] { "android.permission.ACCESS_COARSE_LOCATION" }, permissions.GetMissingPermissions(CyveTorFeature.Places));
                Assert.False(permissions.GetPermissions(CyveTorFeature.Places, CyveTorFeature.ActivityTracker));
                Assert.Equal(new[] { "Datalogger", "Places" }, permissions.GetAffectedFeatureNameList(new[] { "android.permission.ACCESS_COARSE_LOCATION" }));
                Assert.False(permissions.GetUsageStatsPermission());

                app.Run("grant android.permission.ACCESS_COARSE_LOCATION");
                app.Run("grant android:get_usage_stats");
                Assert.True(permissions.GetPermissions(CyveTorFeature.Places));
                Assert.True(permissions.GetUsageStatsPermission());
            }
        }

        [Fact]
        public void APoiIconIsDownloadedOnceAndServedFromTheCacheAfter()
        {
            var serverData = Path.Combine(Path.GetTempPath(), "cyvetor-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(serverData, "icons"));
            File.WriteAllBytes(Path.Combine(serverData, "icons", "cafe.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            using (var app = new StartedApp(serverDataFolder: serverData))
            {
                var url = app.Server.Url + "icons/cafe.png";
                var downloaded = app.Get<PoiIconCacheService>().LoadIconAsync(url, CancellationToken.None).Result;
                app.Server.Dispose();
                app.Host.Stop();
                app.Host.Start();

                Assert.Equal(downloaded, app.Get<PoiIconCacheService>().LoadIconAsync(url, CancellationToken.None).Result);
                Assert.Equal(7, downloaded.Length);
            }
        }

        [Fact]
        public void AnInstalledAppIsNamedAndItsIconScaledToThePhoneAndTabletSizes()
        {
            using (var app = new StartedApp())
            {
                app.Run("package com.example.notes Notes 3.1");
                var info = app.Get<AndroidApplicationInfoProvider>();
                Assert.Equal(("Notes", new Version(3, 0), "/data/data/com.example.notes"), (info.GetApplicationName("com.example.notes"), info.GetApplicationVersion("com.example.notes"), info.GetApplicationDirectory("com.example.notes")));
                Assert.Equal("com.example.missing", info.GetApplicationName("com.example.missing"));

                var icons = app.Get<AndroidIconProvider>().GetIcons("com.example.notes");
                using (var phone = SKBitmap.Decode(icons.Item1))
                using (var tablet = SKBitmap.Decode(icons.Item2))
                    Assert.Equal((14, 18), (phone.Width, tablet.Width));
            }
        }

        [Fact]
        public void ARestartIntentAndABootRestartTheAppAndARunningStopwatchKeepsAWatchdogAlarm()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                app.Run("broadcast com.oblatix.cyvetor.startStopwatch TagCombination=Work");
                StartedApp.WaitFor(() => AlarmManager.Alarms.Any(a => a.Operation.Intent.Action == MonitorServiceWatchdogBroadcastReceiver.CyveTorServiceDetector && a.Interval == 60000));

                var before = ServiceLocator.Current;
                app.Run("broadcast com.oblatix.cyvetor.forceRestart");
                Assert.False(app.Host.IsRunning);
                app.Run("alarms");
                Assert.True(app.Host.IsRunning);
                Assert.NotSame(before, ServiceLocator.Current);
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance != null);

                app.Run("broadcast com.oblatix.cyvetor.stopStopwatch");
                StartedApp.WaitFor(() => !AlarmManager.Alarms.Any(a => a.Interval > 0));

                app.Host.Stop();
                app.Run("broadcast android.intent.action.BOOT_COMPLETED");
                app.Run("alarms");
                Assert.True(app.Host.IsRunning);
            }
        }

        [Fact]
        public void MapboxIsConfiguredWithTheAppsTokenAndConnected()
        {
            using (var app = new StartedApp())
            {
                Assert.Contains("Mapbox token '', connected True", app.Run("mapbox"));
            }
        }
    }
}
