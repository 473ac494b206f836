namespace CyveTor.Client.Android.Synchronization
{
    public interface IPendingOperationArguments
    {
        string TimelinePublishKey { get; set; }
        /// <summary>
        /// Nullable, so null must be handled separately from a sequence of zero.
        /// </summary>
        int? LastSequence { get; set; }
    }
}
