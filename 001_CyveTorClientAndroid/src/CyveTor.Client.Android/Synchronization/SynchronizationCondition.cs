using System;

namespace CyveTor.Client.Android.Synchronization
{
    [Flags]
    public enum SynchronizationCondition
    {
        NoConditions = 0,
        WifiAvailable = 1 << 0,
        AtleastDataTransferAvailable = 1 << 1,
        ContextAvailable = 1 << 2,
        ScreenOn = 1 << 3,
        ScreenUnlocked = 1 << 4,
        FirstReloadCompleted = 1 << 5,

        None = NoConditions,
        HasPower = WifiAvailable,
        Wifi = WifiAvailable,
        NetworkIsAvailable = AtleastDataTransferAvailable,
        IsOnline = AtleastDataTransferAvailable,
        CanConnectToCloud = AtleastDataTransferAvailable,
        ClientSwitchHasFinished = ContextAvailable,
        ApplicationSynchronizationHasFinished = ScreenOn,
        ScreenIsUnlocked = ScreenUnlocked,
        ReloadCompleted = FirstReloadCompleted
    }
}
