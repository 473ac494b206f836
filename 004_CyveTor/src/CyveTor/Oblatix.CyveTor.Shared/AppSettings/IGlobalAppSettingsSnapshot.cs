namespace Oblatix.CyveTor.Shared.AppSettings
{
    /// <summary>
    /// An immutable view of the settings.
    /// </summary>
    public interface IGlobalAppSettingsSnapshot
    {
        T Get<T>(string key);

        /// <summary>The folder of the app's files and databases.</summary>
        string DataDir();

        string TempDir();
    }
}
