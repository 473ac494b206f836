/*
 * Keeps the synchronization preconditions that hold right now as one flags value, and the flags
 * each condition type requires. It publishes a ConditionChanged whenever a type flips between
 * satisfied and unsatisfied. Device events enter through Update, which edits the current flags
 * under a lock and rechecks three loop types. Settings changes enter through Set, which edits a
 * type's required flags and rechecks only that type. Notices are raised on whichever thread
 * delivered the triggering event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Monitors;
using CyveTor.Client.Android.Synchronization.Events;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Shared.Android.Monitors;
using Android.Views;

namespace CyveTor.Client.Android.Synchronization
{
    public class ConditionManager : IDisposable
    {
        private readonly GlobalAppSettings _appSettings;
        /// <summary>
        /// Serves both as the outgoing stream and as Update's lock object. Being a plain subject it
        /// replays nothing, so subscribers see only changes raised after they subscribe.
        /// </summary>
        private readonly Subject<ConditionChanged> _conditionChangedSubject;
        /// <summary>
        /// Required flags per condition type. Only the seven types added in the constructor exist,
        /// and the indexer throws KeyNotFoundException for any other.
        /// </summary>
        private readonly Dictionary<ConditionType, SynchronizationCondition> _conditions;
        /// <summary>
        /// Flags currently true. Changed only by Update, and each call adds or removes one flag.
        /// </summary>
        private SynchronizationCondition _currentConditions;
        private readonly IDisposable _appSettingsConditionSubscription;
        private readonly IDisposable _screenUsageConditionSubscription;
        private readonly IDisposable _screenLockedConditionSubscription;
        private readonly IDisposable _connectionStatusConditionSubscription;
        private readonly IDisposable _contextStateChangedConditionSubscription;
        /// <summary>
        /// Not readonly because the reload handler disposes and clears it after the first event.
        /// </summary>
        private IDisposable _reloadCompletedEventObservableSubscription;

        public IObservable<ConditionChanged> ObserveConditionChanges()
        {
            return _conditionChangedSubject;
        }

        /// <summary>
        /// Settings changes rewrite these flags, so the value can differ from the one chosen at
        /// construction.
        /// </summary>
        public SynchronizationCondition RequiredConditions => GetConditions(ConditionType.SynchronizeOnceAfterScreenOn);

        public SynchronizationCondition CurrentConditions
        {
            get => _currentConditions;
            private set => _currentConditions = value;
        }

        public ConditionManager(GlobalAppSettings appSettings, AndroidSystemEventMonitor systemMonitor,
            IObservable<ScreenUsageChanged> screenUsageChangedObservable,
            IObservable<ScreenLockedStateChanged> screenLockedChangedObservable,
            IObservable<ConnectionStatusChanged> connectionStatusChangedObservable,
            IObservable<ContextStateChangedEvent> contextStateChangedEventObservable,
            IObservable<ReloadCompletedEvent<ServerTagActivity>> reloadCompletedEventObservable)
        {
            _conditionChangedSubject = new Subject<ConditionChanged>();
            
            _appSettings = appSettings;
            _conditions = new Dictionary<ConditionType, SynchronizationCondition>();
            _conditions.Add(ConditionType.AfterApplicationStart, SynchronizationCondition.None);
            _conditions.Add(ConditionType.SynchronizeInLoop, SynchronizationCondition.ScreenIsUnlocked);
            // Read once from the settings snapshot. With the power-only setting on, the screen-on,
            // timeline-loop and connected types require HasPower; otherwise they require
            // NetworkIsAvailable. The settings handler later rewrites these three the same way.
            var synchronizeFlags =
                (_appSettings.GetSnapshot().Get<bool>(AppSettingsNames.SynchronizeTimelineOnlyWhenOnPower)
                    ? SynchronizationCondition.HasPower
                    : SynchronizationCondition.NetworkIsAvailable);
            _conditions.Add(ConditionType.SynchronizeOnceAfterScreenOn, synchronizeFlags);
            _conditions.Add(ConditionType.SynchronizeImmediately, SynchronizationCondition.NetworkIsAvailable);
            _conditions.Add(ConditionType.SynchronizeTimelineInLoop,
                SynchronizationCondition.ClientSwitchHasFinished | synchronizeFlags);
            _conditions.Add(ConditionType.IsOnline, SynchronizationCondition.NetworkIsAvailable);
            _conditions.Add(ConditionType.IsConnected, synchronizeFlags);

            CurrentConditions = SynchronizationCondition.None;

            // Seeds the current flags from the monitors' present state. The subject has no
            // subscribers yet, so any notice raised here reaches nobody. ClientSwitchHasFinished
            // is not seeded and stays off until a context event arrives.
            Update(SynchronizationCondition.ApplicationSynchronizationHasFinished,
                systemMonitor.ScreenUsageMonitor.Status == ScreenState.On);
            Update(SynchronizationCondition.ScreenIsUnlocked,
                systemMonitor.ScreenUsageMonitor.UserPresent);
            Update(SynchronizationCondition.HasPower, systemMonitor.ConnectionStatusMonitor.Status == ConnectionStatus.Wifi);
            Update(SynchronizationCondition.NetworkIsAvailable, systemMonitor.ConnectionStatusMonitor.Status == ConnectionStatus.Wifi || systemMonitor.ConnectionStatusMonitor.Status == ConnectionStatus.Data);
            Update(SynchronizationCondition.ReloadCompleted, false);

            _appSettingsConditionSubscription = _appSettings.SafeSubscribe(UpdateConditions);
            // These two sources are moved onto the default scheduler, so their handlers run on
            // pool threads. The other sources call handlers on their own publishing thread, and
            // Update's lock serializes all of them.
            _screenUsageConditionSubscription = screenUsageChangedObservable.ObserveOn(Scheduler.Default).SafeSubscribe(UpdateConditions);
            _screenLockedConditionSubscription = screenLockedChangedObservable.ObserveOn(Scheduler.Default).SafeSubscribe(UpdateConditions);
            _connectionStatusConditionSubscription = connectionStatusChangedObservable.SafeSubscribe(UpdateConditions);
            _contextStateChangedConditionSubscription = contextStateChangedEventObservable.SafeSubscribe(UpdateConditions);
            _reloadCompletedEventObservableSubscription = reloadCompletedEventObservable.SafeSubscribe(UpdateConditions);
        }

        public bool ConditionsSatisfied(SynchronizationCondition conditions)
        {
            return CheckMissingConditions(conditions).Any() == false;
        }

        public bool ConditionsSatisfied(ConditionType conditionType)
        {
            return CheckMissingConditions(GetConditions(conditionType)).Any() == false;
        }

        public SynchronizationCondition[] CheckMissingConditions(SynchronizationCondition conditions)
        {
            return CheckMissingConditions(conditions, CurrentConditions);
        }

        /// <summary>
        /// Set difference of flag lists. For example, requiring
        /// ClientSwitchHasFinished|NetworkIsAvailable against actual
        /// NetworkIsAvailable|ScreenIsUnlocked yields just ClientSwitchHasFinished; actual flags
        /// that are not required are ignored.
        /// </summary>
        public SynchronizationCondition[] CheckMissingConditions(SynchronizationCondition conditions, SynchronizationCondition actualConditions)
        {
            return EnumHelper.GetFlags(conditions).Except(EnumHelper.GetFlags(actualConditions)).ToArray();
        }

        public SynchronizationCondition GetConditions(ConditionType conditionType)
        {
            return _conditions[conditionType];
        }

        /// <summary>
        /// Replaces a type's required flags. It reports a change only if that type's satisfaction,
        /// measured against the current flags, flips.
        /// </summary>
        private SynchronizationCondition Set(ConditionType type, SynchronizationCondition conditions)
        {
            var oldValue = _conditions[type];

            _conditions[type] = conditions;
            Check(type, oldValue, conditions);
            return conditions;
        }

        /// <summary>
        /// Changes one current flag, then asks the three loop types whether they flipped.
        /// Subscribers run inside the lock, so a further Update waits until they return.
        /// </summary>
        private void Update(SynchronizationCondition condition, bool isOn)
        {
            lock (_conditionChangedSubject)
            {
                var oldValue = CurrentConditions;
                CurrentConditions =
                    isOn
                        ? EnumHelper.Add(CurrentConditions, condition)
                        : EnumHelper.Remove(CurrentConditions, condition);
                var newValue = CurrentConditions;

                Check(oldValue, newValue);
            }
        }


        private void UpdateConditions(ContextStateChangedEvent args)
        {
            Update(SynchronizationCondition.ClientSwitchHasFinished, args.IsContextAvailable);
        }

        private void UpdateConditions(ScreenUsageChanged args)
        {
            var isOn = args.NewStatus == ScreenState.On;
            Update(SynchronizationCondition.ApplicationSynchronizationHasFinished, isOn);
        }

        private void UpdateConditions(ScreenLockedStateChanged args)
        {
            var isOn = args.IsLocked == false;
            Update(SynchronizationCondition.ScreenIsUnlocked, isOn);
        }

        private void UpdateConditions(ConnectionStatusChanged args)
        {
            var connectionIsAvailable = args.NewStatus == ConnectionStatus.Wifi ||
                                        args.NewStatus == ConnectionStatus.Data;

            // One connection event runs two separate Updates, so listeners can get one notice per
            // flag. Going from Data to Wifi only adds HasPower, since NetworkIsAvailable stays on.
            Update(SynchronizationCondition.HasPower, args.NewStatus == ConnectionStatus.Wifi);
            Update(SynchronizationCondition.NetworkIsAvailable, connectionIsAvailable);
        }

        /// <summary>
        /// Swaps HasPower and NetworkIsAvailable in the screen-on type's required flags, one Set
        /// per step. Switching the setting on passes through HasPower|NetworkIsAvailable; switching
        /// it off passes through a value with neither flag. Each intermediate step can raise its
        /// own notice.
        /// </summary>
        private void UpdateConditions(IGlobalAppSettingsSnapshot snapshot)
        {
            var onlyWhenOnPower = snapshot.Get<bool>(AppSettingsNames.SynchronizeTimelineOnlyWhenOnPower);
            if (onlyWhenOnPower)
            {
                UpdateScreenOnConditions(SynchronizationCondition.HasPower, true);
                UpdateScreenOnConditions(SynchronizationCondition.NetworkIsAvailable, false);
            }
            else
            {
                UpdateScreenOnConditions(SynchronizationCondition.HasPower, false);
                UpdateScreenOnConditions(SynchronizationCondition.NetworkIsAvailable, true);
            }

            // Rebuilt from the screen-on flags just set, with ClientSwitchHasFinished as the one
            // extra requirement.
            Set(ConditionType.SynchronizeTimelineInLoop, SynchronizationCondition.ClientSwitchHasFinished | GetConditions(ConditionType.SynchronizeOnceAfterScreenOn));
            Set(ConditionType.IsConnected, GetConditions(ConditionType.SynchronizeOnceAfterScreenOn));
        }

        /// <summary>
        /// Only the first reload event counts. The flag is set if not already on, then the
        /// subscription is disposed and cleared, which is why Dispose uses a null check.
        /// </summary>
        private void UpdateConditions(ReloadCompletedEvent<ServerTagActivity> args)
        {
            var oldVal = ConditionsSatisfied(SynchronizationCondition.ReloadCompleted);
            if (oldVal == false)
            {
                Update(SynchronizationCondition.ReloadCompleted, true);
            }

            _reloadCompletedEventObservableSubscription!.Dispose();
            _reloadCompletedEventObservableSubscription = null;
        }

        private void UpdateScreenOnConditions(SynchronizationCondition condition, bool isOn)
        {
            var oldValue = GetConditions(ConditionType.SynchronizeOnceAfterScreenOn);
            var newValue = isOn
                ? EnumHelper.Add(oldValue, condition)
                : EnumHelper.Remove(oldValue, condition);

            Set(ConditionType.SynchronizeOnceAfterScreenOn, newValue);
        }

        /// <summary>
        /// Only these three types are rechecked when current flags change. Device events therefore
        /// never raise a notice for AfterApplicationStart, SynchronizeImmediately, IsOnline or
        /// IsConnected.
        /// </summary>
        private void Check(SynchronizationCondition oldValue, SynchronizationCondition newValue)
        {
            CheckCurrentConditions(ConditionType.SynchronizeInLoop, oldValue, newValue);
            CheckCurrentConditions(ConditionType.SynchronizeOnceAfterScreenOn, oldValue, newValue);
            CheckCurrentConditions(ConditionType.SynchronizeTimelineInLoop, oldValue, newValue);
        }

        private void Check(ConditionType type, SynchronizationCondition old, SynchronizationCondition current)
        {
            var currentMissingConditions = CheckMissingConditions(current);
            // Compares the old and new required flags, both against the current flags. For
            // example, on Data, adding HasPower to a screen-on requirement of NetworkIsAvailable
            // turns satisfied into missing [HasPower] and raises one notice. Removing
            // NetworkIsAvailable next leaves it unsatisfied, so no second notice follows.
            if (ConditionsSatisfied(old) != (currentMissingConditions.Any() == false))
            {
                _conditionChangedSubject.OnNext(new ConditionChanged(type, currentMissingConditions));
            }
        }

        private void CheckCurrentConditions(ConditionType conditionType, SynchronizationCondition old, SynchronizationCondition current)
        {
            var previousMissing = CheckMissingConditions(GetConditions(conditionType), old);
            var currentMissing = CheckMissingConditions(GetConditions(conditionType), current);

            // Fires only on a flip between some flags missing and none missing. A change in which
            // flags are missing, while some are still missing, stays silent.
            if (previousMissing.Any() != currentMissing.Any())
            {
                _conditionChangedSubject.OnNext(new ConditionChanged(conditionType, currentMissing));
            }
        }

        /// <summary>
        /// Stops all incoming event handling. The reload subscription may already be gone.
        /// </summary>
        public void Dispose()
        {
            _appSettingsConditionSubscription.Dispose();
            _screenUsageConditionSubscription.Dispose();
            _screenLockedConditionSubscription.Dispose();
            _connectionStatusConditionSubscription.Dispose();
            _contextStateChangedConditionSubscription.Dispose();
            _reloadCompletedEventObservableSubscription?.Dispose();
        }
    }
}
