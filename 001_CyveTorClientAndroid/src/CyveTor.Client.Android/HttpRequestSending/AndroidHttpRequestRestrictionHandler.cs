/*
 * Allows outgoing HTTP requests only while the condition manager reports the cloud-connection
 * synchronization condition as satisfied.
 */
using CyveTor.Client.HttpRequestSending;

namespace CyveTor.Client.Android.HttpRequestSending
{
    public class AndroidHttpRequestRestrictionHandler : IHttpRequestRestrictionHandler
    {
        private readonly Synchronization.ConditionManager _conditionManager;

        public AndroidHttpRequestRestrictionHandler(Synchronization.ConditionManager conditionManager)
        {
            _conditionManager = conditionManager;
        }

        /// <summary>
        /// Returns silently when the condition holds. Otherwise it throws
        /// HttpRequestRestrictionException, and the exception's message names the missing
        /// condition.
        /// </summary>
        public void AssertRestrictions()
        {
            if (_conditionManager.ConditionsSatisfied(Synchronization.SynchronizationCondition.CanConnectToCloud))
                return;

            throw new HttpRequestRestrictionException($"Missing condition {Synchronization.SynchronizationCondition.CanConnectToCloud}");
        }
    }
}
