/*
 * Collects the outcome of several timeline update calls into one result. Each failed call records
 * its exception under every key it covered, and any update state that needs synchronization sets a
 * sticky change flag.
 */
using System;
using System.Collections.Generic;
using CyveTor.Client.Common.Providers.TimelineSource;

namespace CyveTor.Client.Android.Providers.TimelineSource
{
    public class QueryableTimelineServiceUpdateResult
    {
        public bool HasAnyChanges { get; private set; }
        public Dictionary<string, Exception> ErrorsByTimelineKey = new Dictionary<string, Exception>();

        /// <summary>
        /// Takes in how the update of the given timelines went.
        /// </summary>
        public void Update(string[] timelineKeys, IQueryableTimelineUpdateState updateState, Exception exception)
        {
            // A null exception loops over an empty array and records nothing, and a later error
            // for the same key replaces the earlier one.
            foreach (var timelineKey in exception != null ? timelineKeys : new string[0])
                ErrorsByTimelineKey[timelineKey] = exception;
            // The or-assignment keeps the flag true once it is set, and a null state counts as no
            // change.
            HasAnyChanges |= updateState?.RequiresSynchronization == true;
        }
    }
}
