using System;
using Android.Provider;
using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Calls
{
    /// <summary>
    /// A call entry with two time pairs: the Actual times are kept as read, while the Display times
    /// may be replaced on copies.
    /// </summary>
    public class CallHistoryActivity : IActivityEntity
    {
        public int ActivityId { get; private set; }

        public int GroupId { get; private set; }

        public DateTimeOffset ActualStartTime { get; set; }

        public DateTimeOffset ActualEndTime { get; set; }

        public DateTimeOffset DisplayStartTime { get; private set; }

        public DateTimeOffset DisplayEndTime { get; private set; }

        public string DisplayName { get; private set; }

        public CallType CallType { get; private set; }

        public string Number { get; private set; }

        public string ContactName { get; private set; }

        public string Color { get; private set; }

        /// <summary>
        /// Used by Clone, which sets every property through CopyValuesFrom.
        /// </summary>
        public CallHistoryActivity()
        {
        }

        public CallHistoryActivity(
            int activityId,
            int groupId,
            DateTimeOffset actualStartTime,
            DateTimeOffset actualEndTime,
            DateTimeOffset displayStartTime,
            DateTimeOffset displayEndTime,
            string displayName,
            CallType callType,
            string number,
            string contactName,
            string color)
        {
            ActivityId = activityId;
            GroupId = groupId;
            ActualStartTime = actualStartTime;
            ActualEndTime = actualEndTime;
            DisplayStartTime = displayStartTime;
            DisplayEndTime = displayEndTime;
            DisplayName = displayName;
            CallType = callType;
            Number = number;
            ContactName = contactName;
            Color = color;
        }

        public CallHistoryActivity Clone()
        {
            var clone = new CallHistoryActivity();
            clone.CopyValuesFrom(this);
            return clone;
        }

        /// <summary>
        /// Returns a copy with new display times. The instance it is called on and the Actual times
        /// are left unchanged.
        /// </summary>
        public CallHistoryActivity WithUpdatedDisplayTimes(DateTimeOffset displayStartTime, DateTimeOffset displayEndTime)
        {
            var newItem = Clone();
            newItem.DisplayStartTime = displayStartTime;
            newItem.DisplayEndTime = displayEndTime;
            return newItem;
        }

        /// <summary>
        /// Returns a copy, so the id of the original stays as it was.
        /// </summary>
        public CallHistoryActivity WithActivityId(int activityId)
        {
            var newItem = Clone();
            newItem.ActivityId = activityId;
            return newItem;
        }

        /// <summary>
        /// Every property must be listed here. A property left out would silently reset to its
        /// default in Clone and both With methods.
        /// </summary>
        protected void CopyValuesFrom(CallHistoryActivity activity)
        {
            ActivityId = activity.ActivityId;
            GroupId = activity.GroupId;
            ActualStartTime = activity.ActualStartTime;
            ActualEndTime = activity.ActualEndTime;
            DisplayStartTime = activity.DisplayStartTime;
            DisplayEndTime = activity.DisplayEndTime;
            DisplayName = activity.DisplayName;
            CallType = activity.CallType;
            Number = activity.Number;
            ContactName = activity.ContactName;
            Color = activity.Color;
        }
    }
}
