namespace Oblatix.CyveTor.Shared.StartupServices
{
    public enum StartupServiceStartResult
    {
        Success
    }
}
