namespace Shared.Storage.Tagging
{
    using Shared.Storage.Reporting.ActivityReport.ActivityReader;
    using Shared.Storage.Timelines;

    public class SaveTagActivityResult
    {
        public Timeline Timeline { get; set; }

        /// <summary>The activities of the period after the save.</summary>
        public ActivityReaderResult ActivitiesAfterUpdate { get; set; }
    }
}
