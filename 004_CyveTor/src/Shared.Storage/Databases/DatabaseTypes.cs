namespace Shared.Storage.Databases
{
    public enum DatabaseTypes
    {
        Other
    }
}
