namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.IO;
    using System.Reactive.Subjects;
    using Oblatix.CyveTor.Shared.AppSettings;
    using Oblatix.CyveTor.Shared.Helpers;

    /// <summary>
    ///  Represents legacy read-only dynamic settings file source implementation.
    /// </summary>
    public class LegacyReadonlyFileSettingsSource : IDynamicSettingsSource
    {
        /// <summary>
        /// Instance of DynamicSettings.
        /// </summary>
        private readonly Subject<DynamicSettings> _subject = new Subject<DynamicSettings>();

        /// <summary>
        /// File path.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Settings content.
        /// </summary>
        private string _settingsContent;

        /// <summary>
        /// Dynamic settings.
        /// </summary>
        private DynamicSettings _settings;

        /// <summary>
        /// Instance of SyncRoot.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyReadonlyFileSettingsSource"/> class.
        /// </summary>
        /// <param name="filePath">Path to legacy app settings file.</param>
        public LegacyReadonlyFileSettingsSource(string filePath)
        {
            _filePath = filePath;

            // Settings starts as an empty DynamicSettings, so it is non-null even when the file is
            // absent.
            Settings = new DynamicSettings();

            // If the file is missing, content stays null, which equals the initial
            // _settingsContent. The empty settings are then kept.
            Refresh();
        }

        /// <summary>
        /// Gets or sets current settings.
        /// </summary>
        public DynamicSettings Settings
        {
            get
            {
                return _settings;
            }

            set
            {
                // Null is rejected, so Settings is never null after construction.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // Only a different instance publishes. Reassigning the same object is silent.
                if (!ReferenceEquals(_settings, value))
                {
                    _settings = value;

                    _subject.OnNext(value);
                }
            }
        }

        /// <summary>
        /// Subscribes an observer to receive settings updates.
        /// </summary>
        /// <param name="observer">Settings observer.</param>
        /// <returns>Subscription handle.</returns>
        public IDisposable Subscribe(IObserver<DynamicSettings> observer)
        {
            return _subject.Subscribe(observer);
        }

        /// <summary>
        /// Disposes a settings source.
        /// </summary>
        public void Dispose()
        {
            _subject.Dispose();
        }

        /// <summary>
        /// Refreshes settings in response to external changes.
        /// </summary>
        public void Refresh()
        {
            // The lock makes the read, the comparison and the replacement one step across
            // concurrent refreshes.
            lock (_syncRoot)
            {
                string settingsContent = null;
                IOHelper.PerformIOActionWithRetry(
                    () =>
                        {
                            // A missing file leaves content null rather than failing.
                            if (File.Exists(_filePath))
                            {
                                settingsContent = File.ReadAllText(_filePath);
                            }
                        });
                // Unchanged text, including a file that is still missing, neither rebuilds nor
                // publishes. A file deleted after an earlier read gives null, which differs, so
                // settings are rebuilt from null content.
                if (settingsContent == _settingsContent)
                {
                    return;
                }

                _settingsContent = settingsContent;
                // The setter publishes inside the lock, so subscribers run while it is held.
                Settings = new DynamicSettings(settingsContent);
            }
        }
    }
}
