namespace Shared.Storage.Timelines
{
    public class PrivateChangeLog
    {
    }
}
