namespace Oblatix.CyveTor.Shared.AppSettings
{
    using System;
    using System.IO;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Oblatix.CyveTor.Shared.AsyncHelpers;

    /// <summary>
    /// The application's settings, kept as JSON in a file in the app's data folder. Readers take immutable
    /// snapshots; writers take the one updater, change values and commit them, which saves the file and
    /// publishes the new snapshot.
    /// </summary>
    public class GlobalAppSettings : IObservable<IGlobalAppSettingsSnapshot>
    {
        private readonly string _filePath;
        private readonly AsyncLock _updateLock = new AsyncLock();
        private readonly BehaviorSubject<IGlobalAppSettingsSnapshot> _snapshots;

        public GlobalAppSettings(string filePath)
        {
            _filePath = filePath;
            var values = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
            _snapshots = new BehaviorSubject<IGlobalAppSettingsSnapshot>(new Snapshot(values, Path.GetDirectoryName(Path.GetFullPath(filePath))));
        }

        public IGlobalAppSettingsSnapshot GetSnapshot() => _snapshots.Value;

        public async Task<IGlobalAppSettingsUpdater> GetUpdaterAsync(CancellationToken cancellationToken)
        {
            var releaseLock = await _updateLock.LockAsync(cancellationToken).ConfigureAwait(false);
            return new Updater(this, (Snapshot)GetSnapshot(), releaseLock);
        }

        public IDisposable Subscribe(IObserver<IGlobalAppSettingsSnapshot> observer) => _snapshots.Subscribe(observer);

        private void Commit(JObject values)
        {
            var snapshot = new Snapshot((JObject)values.DeepClone(), GetSnapshot().DataDir());
            Directory.CreateDirectory(snapshot.DataDir());
            var temporaryPath = _filePath + ".tmp";
            File.WriteAllText(temporaryPath, values.ToString(Formatting.Indented));
            File.Move(temporaryPath, _filePath, true);
            _snapshots.OnNext(snapshot);
        }

        private class Snapshot : IGlobalAppSettingsSnapshot
        {
            private readonly string _dataDir;

            public Snapshot(JObject values, string dataDir)
            {
                Values = values;
                _dataDir = dataDir;
            }

            protected JObject Values { get; }

            public T Get<T>(string key)
            {
                var token = Values[key];
                if (token == null || token.Type == JTokenType.Null)
                {
                    return AppSettingsNames.Defaults.TryGetValue(key, out var defaultValue) ? (T)defaultValue : default(T);
                }

                return token.ToObject<T>();
            }

            public string DataDir() => _dataDir;

            public string TempDir() => Path.Combine(_dataDir, "tmp");

            public JObject ValuesCopy() => (JObject)Values.DeepClone();
        }

        private sealed class Updater : Snapshot, IGlobalAppSettingsUpdater
        {
            private readonly GlobalAppSettings _settings;
            private readonly IDisposable _releaseLock;

            public Updater(GlobalAppSettings settings, Snapshot snapshot, IDisposable releaseLock)
                : base(snapshot.ValuesCopy(), snapshot.DataDir())
            {
                _settings = settings;
                _releaseLock = releaseLock;
            }

            public void Update(string key, object value)
            {
                if (value == null)
                {
                    Values.Remove(key);
                }
                else
                {
                    Values[key] = JToken.FromObject(value);
                }
            }

            public Task CommitAsync(CancellationToken cancellationToken)
            {
                _settings.Commit(Values);
                return Task.CompletedTask;
            }

            public void Dispose() => _releaseLock.Dispose();
        }
    }
}
