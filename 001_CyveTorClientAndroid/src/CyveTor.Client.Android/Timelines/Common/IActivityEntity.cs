using System;

namespace CyveTor.Client.Android.Timelines.Common
{
    public interface IActivityEntity
    {
        int ActivityId { get; }
        /// <summary>
        /// Actual and display times are separate, so they may differ per entity.
        /// </summary>
        DateTimeOffset ActualStartTime { get; }
        DateTimeOffset ActualEndTime { get; }
        DateTimeOffset DisplayStartTime { get; }
        DateTimeOffset DisplayEndTime { get; }
        string DisplayName { get; }
    }
}
