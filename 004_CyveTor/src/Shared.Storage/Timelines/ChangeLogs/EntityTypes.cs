namespace Shared.Storage.Timelines.ChangeLogs
{
    public enum EntityTypes
    {
        Group = 1,
        GroupList = 2,
        Activity = 3
    }
}
