namespace CyveTor.Client.Synchronization
{
    public enum SettingsServerType
    {
        Classic
    }
}
