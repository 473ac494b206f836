using System;
using System.IO;
using System.Linq;
using System.Threading;
using CyveTor.Shared.Android.ServiceLocator;
using CyveTor.StandIn.Host;
using CyveTor.StandIn.Server;
using Xunit;

namespace CyveTor.Tests
{
    /// <summary>
    /// A device with the app started the way the host starts it, set to a server stand-in on a free loopback port.
    /// </summary>
    public sealed class StartedApp : IDisposable
    {
        private readonly bool _ownsServer;

        public StartedApp(StandInServer server = null, string serverDataFolder = null, string token = null, Action<string> prepareDataFolder = null, string dataFolder = null)
        {
            _ownsServer = server == null;
            Server = server ?? new StandInServer(0, serverDataFolder, token);
            if (_ownsServer)
                Server.Start();
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "cyvetor-test-" + Guid.NewGuid().ToString("N"));
            Host = new AppHost(DataFolder, Server.Url);
            prepareDataFolder?.Invoke(DataFolder);
            Host.Start();
        }

        public StandInServer Server { get; }

        public AppHost Host { get; }

        public string DataFolder { get; }

        public string Run(string command) => Host.Execute(command);

        public T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>Runs the enqueued synchronization work and waits until the app has finished synchronizing.</summary>
        public void Synchronize()
        {
            Assert.Contains("Success", Run("work"));
            Run("idle");
        }

        /// <summary>Waits until the condition holds, as the app gets there on its own threads.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public string[] Log(string filter) => Android.StandIn.Device.LogLines().Where(l => l.Contains(filter)).ToArray();

        public void Dispose()
        {
            Host.Stop();
            if (_ownsServer)
                Server.Dispose();
        }
    }
}
