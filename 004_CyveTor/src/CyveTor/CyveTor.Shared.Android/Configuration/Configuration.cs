namespace CyveTor.Shared.Android.Configuration
{
    using System;
    using System.Reactive.Subjects;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Preferences;

    using Oblatix.CyveTor.Shared;
    using Oblatix.CyveTor.Shared.AppSettings;

    using CyveTor.Shared.Android.Configuration.Helpers;

    /// <summary>
    /// Configuration of CyveTor application.
    /// </summary>
    public class Configuration
    {
        private readonly GlobalAppSettings _appSettings;

        /// <summary>
        /// Each event carries only the changed property's name. Subscribers read the new value from
        /// this instance.
        /// </summary>
        private readonly Subject<ConfigurationPropertyChangedEvent> _configurationPropertyChangedSubject
          = new Subject<ConfigurationPropertyChangedEvent>();

        private bool _autoSync;
        private bool _restrictBackgroundData;

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        /// <param name="globalAppSettings">Global app settings.</param>
        public Configuration(GlobalAppSettings globalAppSettings)
        {
            // Subscribers can only attach after construction, so the events raised by the setters
            // below reach no one.
            _appSettings = globalAppSettings;
            ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            // Read from the Android default shared preferences. It defaults to true when the key
            // is absent.
            AutoSync = sharedPreferences.GetBoolean("pref_allow_auto_sync", true);
            IGlobalAppSettingsSnapshot appSettingsSnapshot = _appSettings.GetSnapshot();
            // A missing or null setting counts as restricted (true).
            RestrictBackgroundData = appSettingsSnapshot.Get<bool?>("connection.restrictBackgroundData") ?? true;
            // IsConnectionConfigured starts false. It changes, and publishes, only if the stored
            // server values validate.
            UpdateConnectionConfigurationState(
              appSettingsSnapshot.Get<string>("server.url"),
              appSettingsSnapshot.Get<string>("server.username"),
              appSettingsSnapshot.Get<string>("server.password"),
              appSettingsSnapshot.Get<string>("server.accessToken"),
              appSettingsSnapshot.Get<string>("server.refreshToken"));
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic synchronization is allowed.
        /// </summary>
        public bool AutoSync
        {
            get { return _autoSync; }
            set
            {
                // Assigning the current value publishes nothing. Events are raised only for real
                // changes, and the same rule holds for the other properties.
                if (_autoSync == value)
                {
                    return;
                }

                _autoSync = value;
                _configurationPropertyChangedSubject.OnNext(new ConfigurationPropertyChangedEvent(nameof(AutoSync)));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether background data is restricted.
        /// </summary>
        public bool RestrictBackgroundData
        {
            get { return _restrictBackgroundData; }
            set
            {
                if (_restrictBackgroundData == value)
                {
                    return;
                }

                _restrictBackgroundData = value;
                _configurationPropertyChangedSubject.OnNext(new ConfigurationPropertyChangedEvent(nameof(RestrictBackgroundData)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether is connection configured.
        /// </summary>
        public bool IsConnectionConfigured { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is profiler running.
        /// </summary>
        public bool IsProfilerRunning { get; private set; }

        /// <summary>
        /// Observes property changes.
        /// </summary>
        /// <returns>Observes configuration changes.</returns>
        public IObservable<ConfigurationPropertyChangedEvent> ObserveConfigurationPropertyChangedEvent()
        {
            return _configurationPropertyChangedSubject;
        }

        /// <summary>
        /// Updates configuration state.
        /// </summary>
        /// <param name="url">Server url.</param>
        /// <param name="username">Username for server.</param>
        /// <param name="password">Password for server.</param>
        /// <param name="accessToken">Server access token.</param>
        /// <param name="refreshToken">Server refresh token.</param>
        public void UpdateConnectionConfigurationState(string url, string username, string password, string accessToken, string refreshToken)
        {
            // The result depends only on the arguments; stored settings are not read here.
            bool isConnectionConfigured = ConnectionValidator.Validate(url, username, password, accessToken, refreshToken);
            if (IsConnectionConfigured == isConnectionConfigured)
            {
                return;
            }

            IsConnectionConfigured = isConnectionConfigured;
            _configurationPropertyChangedSubject.OnNext(new ConfigurationPropertyChangedEvent(nameof(IsConnectionConfigured)));
        }

        /// <summary>
        /// Update IsProfilerRunning property.
        /// </summary>
        /// <param name="isRunning">A value indicating whether is running.</param>
        public void UpdateIsProfilerRunning(bool isRunning)
        {
            // A repeated call with the same flag raises no event.
            if (isRunning == IsProfilerRunning)
            {
                return;
            }

            IsProfilerRunning = isRunning;
            _configurationPropertyChangedSubject.OnNext(new ConfigurationPropertyChangedEvent(nameof(IsProfilerRunning)));
        }
    }
}
