namespace Oblatix.CyveTor.Storage.Sources
{
    /// <summary>
    /// The settings file that older versions kept their database settings in.
    /// </summary>
    public static class LegacyDatabaseSettingsSourceDescriptor
    {
        public const string LegacyDatabaseSettingsFileName = "DatabaseSettings.json";

        /// <summary>
        /// The setting that told where the settings came from; it goes once they are imported.
        /// </summary>
        public const string SourceInfoKey = "database.settingsSource";
    }
}
