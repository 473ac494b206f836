/*
 * Records what a stopwatch is timing: a tag combination, notes and a start time. The setters are
 * private, so each With method builds a copy with one value replaced and leaves the original
 * untouched. Equality and hashing use only the tag combination and notes, so two contexts that
 * differ only in start time compare equal.
 */
using System;
namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchContext
    {
        /// <summary>
        /// Leaves every property at its default value, and the With methods then fill it through
        /// CopyValuesFrom.
        /// </summary>
        public StopwatchContext()
        {
        }

        public StopwatchContext(string tagCombination, string notes, DateTimeOffset startTime)
        {
            TagCombination = tagCombination;
            Notes = notes;
            StartTime = startTime;
        }

        public string TagCombination { get; private set; }
        public string Notes { get; private set; }
        public DateTimeOffset StartTime { get; private set; }

        public static StopwatchContext Create(string tagCombination, string notes, DateTimeOffset startTime)
        {
            return new StopwatchContext(tagCombination, notes, startTime);
        }

        public StopwatchContext WithStartTime(DateTimeOffset startTime)
        {
            var context = new StopwatchContext();
            context.CopyValuesFrom(this);
            context.StartTime = startTime;
            return context;
        }

        public StopwatchContext WithTagCombination(string tagCombination)
        {
            var context = new StopwatchContext();
            context.CopyValuesFrom(this);
            context.TagCombination = tagCombination;
            return context;
        }

        public StopwatchContext WithNotes(string notes)
        {
            var context = new StopwatchContext();
            context.CopyValuesFrom(this);
            context.Notes = notes;
            return context;
        }

        protected void CopyValuesFrom(StopwatchContext context)
        {
            TagCombination = context.TagCombination;
            Notes = context.Notes;
            StartTime = context.StartTime;
        }

        protected bool Equals(StopwatchContext other)
        {
            return string.Equals(TagCombination, other.TagCombination) && string.Equals(Notes, other.Notes);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requiring an exact type match means a derived instance never equals a base one, even
            // when their values match.
            if (obj.GetType() != GetType()) return false;
            return Equals((StopwatchContext)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field hashes as 0, and the tag hash is multiplied by 31 before the XOR so
                // tag and notes are not weighted alike. The unchecked block lets that
                // multiplication wrap instead of throwing.
                return ((TagCombination != null ? TagCombination.GetHashCode() : 0) * 31) ^ (Notes != null ? Notes.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Unlike Equals, the copy also carries StartTime over.
        /// </summary>
        public StopwatchContext Clone()
        {
            return StopwatchContext.Create(TagCombination, Notes, StartTime);
        }       
    }
}
