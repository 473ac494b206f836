/*
 * Immutable notice that a condition type changed state, carrying the flags it still lacks. It
 * counts as satisfied when that list is empty, and constructing it writes a debug log line.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Android.Synchronization
{
    public class ConditionChanged
    {
        private readonly ConditionType _type;
        private readonly SynchronizationCondition[] _missingConditions;

        public ConditionChanged(ConditionType type, SynchronizationCondition[] missingConditions)
        {
            _type = type;
            _missingConditions = missingConditions;
            // Logged after both fields are assigned, since IsSatisfied reads the missing list.
            ApplicationLog.WriteDebug($"ConditionChanged: '{type}' missing conditions: '{String.Join(",", missingConditions)}', is satisfied: {IsSatisfied}");
        }

        public ConditionType Type => _type;

        public SynchronizationCondition[] MissingConditions => _missingConditions;

        /// <summary>
        /// An empty array, as when every required flag is present, gives true.
        /// </summary>
        public bool IsSatisfied => MissingConditions.Any() == false;
    }
}
