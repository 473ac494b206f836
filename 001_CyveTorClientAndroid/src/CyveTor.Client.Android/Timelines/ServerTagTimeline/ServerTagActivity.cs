/*
 * Holds one timeline activity built from server tag data, keeping the real start and end times
 * apart from the times shown on screen. The constructor derives the display name, billable flag
 * and stopwatch context from the tag combination string. Later changes to display times or id go
 * through Clone, which copies every property, so the source instance keeps its values.
 */
using Oblatix.CyveTor.Shared.Tags.Labels;
using Oblatix.CyveTor.Shared.Tags;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Timelines.Common;
using System;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class ServerTagActivity : IActivityEntity
    {
        public int ActivityId { get; private set; }
        /// <summary>
        /// Unlike the other properties, the actual times have public setters and can be changed in
        /// place.
        /// </summary>
        public DateTimeOffset ActualStartTime { get; set; }
        public DateTimeOffset ActualEndTime { get; set; }
        public DateTimeOffset DisplayStartTime { get; private set; }
        public DateTimeOffset DisplayEndTime { get; private set; }
        public string DisplayName { get; private set; }
        public string Notes { get; private set; }
        public bool IsBillable { get; private set; }
        public string Color { get; private set; }
        public StopwatchContext Context { get; private set; }

        /// <summary>
        /// Leaves every property at its default; Clone relies on this before CopyValuesFrom fills
        /// the values.
        /// </summary>
        public ServerTagActivity()
        {
        }

        public ServerTagActivity(
            int activityId, 
            DateTimeOffset actualStartTime, 
            DateTimeOffset actualEndTime, 
            DateTimeOffset displayStartTime, 
            DateTimeOffset displayEndTime, 
            string tagCombination,
            string notes,
            string color)
        {
            ActivityId = activityId;
            ActualStartTime = actualStartTime;
            ActualEndTime = actualEndTime;
            DisplayStartTime = displayStartTime;
            DisplayEndTime = displayEndTime;
            DisplayName = TagUtil.GetTagCombinationDisplayName(tagCombination);
            Notes = notes;
            IsBillable = TagLabels.IsBillable(tagCombination);
            Color = color;
            // The context uses the actual start time, not the display start. The raw tag
            // combination is kept only here, since no property stores it.
            Context = new StopwatchContext(tagCombination, notes, actualStartTime);
        }

        public ServerTagActivity Clone()
        {
            var clone = new ServerTagActivity();
            clone.CopyValuesFrom(this);
            return clone;
        }

        /// <summary>
        /// The original keeps its display times, and the actual times are copied unchanged.
        /// </summary>
        public ServerTagActivity WithUpdatedDisplayTimes(DateTimeOffset displayStartTime, DateTimeOffset displayEndTime)
        {
            var clone = Clone();
            clone.DisplayStartTime = displayStartTime;
            clone.DisplayEndTime = displayEndTime;
            return clone;
        }

        public ServerTagActivity WithActivityId(int activityId)
        {
            var clone = Clone();
            clone.ActivityId = activityId;
            return clone;
        }

        /// <summary>
        /// A property added to the class must also be copied here, or clones and the With methods
        /// will drop it. Context is assigned as is, not rebuilt from the tags.
        /// </summary>
        protected void CopyValuesFrom(ServerTagActivity serverTagActivity)
        {
            ActivityId = serverTagActivity.ActivityId;
            ActualStartTime = serverTagActivity.ActualStartTime;
            ActualEndTime = serverTagActivity.ActualEndTime;
            DisplayStartTime = serverTagActivity.DisplayStartTime;
            DisplayEndTime = serverTagActivity.DisplayEndTime;
            DisplayName = serverTagActivity.DisplayName;
            Notes = serverTagActivity.Notes;
            IsBillable = serverTagActivity.IsBillable;
            Color = serverTagActivity.Color;
            Context = serverTagActivity.Context;
        }
    }
}
