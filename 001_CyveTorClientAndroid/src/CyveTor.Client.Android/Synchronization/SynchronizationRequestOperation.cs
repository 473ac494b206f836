using System;

namespace CyveTor.Client.Android.Synchronization
{
	[Flags]
	public enum SynchronizationRequestOperation
	{
	    NoRequest = 0,
		AwaitContext = 1 << 0,
		Reload = 1 << 3,
		SendServer = 1 << 4,
		BackgroundData = 1 << 5,
		NotifyUi = 1 << 6,
		UpdateTagCombination = 1 << 7,
        UpdateClientState = 1 << 8,
        Suspend = 1 << 9,

        Empty = NoRequest,
        ReloadLocations = 1 << 1,
        ExecutePendingOperations = 1 << 2,
        ReloadTimelines = Reload,
        RunSynchronization = SendServer,
        ReloadTags = UpdateTagCombination,
        ReloadClientState = UpdateClientState,
        InitialSynchronization = RunSynchronization | ReloadTimelines | ReloadTags | ReloadClientState,
        InitialSynchronizationWithConditions = InitialSynchronization,
        ConditionSatisfiedSynchronization = InitialSynchronization,
        TimelineRepair = RunSynchronization | ReloadTimelines,
        ClientStateSynchronization = RunSynchronization | ReloadClientState,
        ApplicationStop = RunSynchronization
    }
}
