/*
 * Reads phone call log entries from the calls plugin service for a time window and turns each
 * entry into a timeline activity. Query blocks until PluginServiceHelper gets the plugin's reply.
 * The _canConnect flag carries state between calls: a single plugin error is tolerated and gives
 * an empty result, but a second error in a row throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Android.Providers.TimelineSource.Calls;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Plugins.Common;

namespace CyveTor.Client.Android.Providers.Plugins.Calls
{
    public class PhoneCallsPluginConstants
    {
        public const string PluginPackageName = "com.oblatix.cyvetor.plugins.calls";
        
        public const string PluginPackageAction = "com.oblatix.cyvetor.plugins.calls.calllogservice.calls";
    }
    
    public class QueryablePhoneCallsPluginTimelineSource : IQueryableTimelineSource
    {
        private bool _canConnect = true;

        public IEnumerable<object> Query(IQueryableTimelineUpdateState updateState, DateTime? lastUpdateTime, DateTime utcNow, CancellationToken cancellationToken)
        {
            ApplicationLog.WriteDebug($"Querying calls from {lastUpdateTime} to {utcNow}");

            var extraParameters = new Dictionary<string, object>
            {
                {PluginServiceParameterNames.ToTimestampParameterName, utcNow.ToUnixMilliseconds()}
            };

            // The lower bound is sent only when there was a previous update, and it is moved one
            // second past it so the window starts after that update; for example, a last update of
            // 12:00:00 gives a start of 12:00:01.
            if (lastUpdateTime != null)
            {
                extraParameters.Add(PluginServiceParameterNames.FromTimestampParameterName,
                    lastUpdateTime?.AddSeconds(1).ToUnixMilliseconds());
            }
            
            // Result blocks the calling thread until the plugin replies or GetAsync's 10-second
            // wait ends.
            var result = PluginServiceHelper.GetAsync<CallLogEntryDto[]>(
                new JsonPluginServiceCallbackHandler(), 
                PhoneCallsPluginConstants.PluginPackageName,
                PhoneCallsPluginConstants.PluginPackageAction,
                extraParameters,
                cancellationToken).Result;

            // Example: the first error sets _canConnect to false and returns no entries; an error
            // on the next call throws with the error details; any successful reply in between sets
            // the flag back to true.
            if (result.Error != null)
            {
                if (!_canConnect)
                {
                    throw new Exception(result.Error.Details);
                }
                _canConnect = false;
                return new object[0];
            }

            _canConnect = true;
            
            // Select is lazy, so entries are mapped only when the caller enumerates the result.
            return result.Resource.Select(entry =>
            {
                // The normalized number is preferred. If both numbers are null and there is no
                // contact name, the identifier falls back to an empty string.
                var parentIdentifier = entry.NormalizedNumber ?? entry.Number;

                string identifier;

                if (entry.ContactName != null)
                {
                    identifier = $"{entry.ContactName} ({parentIdentifier})";
                }
                else
                {
                    identifier = parentIdentifier ?? "";
                }
                
                // The end time is the start plus Duration in seconds; for example, a 30-second
                // call that starts at 10:00:00 ends at 10:00:30.
                return new QueriedActivity($"{entry.Type} {identifier}", 
                    new QueriedActivityIdentifier(parentIdentifier, identifier), true, 
                    entry.StartTimestamp.UnixMillisecondsToLocalTime(),
                    entry.StartTimestamp.UnixMillisecondsToLocalTime().AddSeconds(entry.Duration));
            });
        }
    }
}
