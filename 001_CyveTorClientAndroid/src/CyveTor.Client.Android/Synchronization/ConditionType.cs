namespace CyveTor.Client.Android.Synchronization
{
    public enum ConditionType
    {
        None,
        DeviceActive,
        PrioritizedServerSynchronization,
        BackgroundServerSynchronization,
        OnMainScreenLoadSynchronization,
        AfterApplicationStart,
        SynchronizeInLoop,
        SynchronizeOnceAfterScreenOn,
        SynchronizeImmediately,
        SynchronizeTimelineInLoop,
        IsOnline,
        IsConnected
    }
}
