namespace Shared.Storage.Timelines.ChangeLogs
{
    public static class EntityValuesExtensions
    {
        public static ActivityTimeInterval GetActivityTimeInterval(this EntityValues values) => ActivityTimeInterval.Read(values);
    }
}
