namespace Shared.Storage.Tagging
{
    using Shared.Storage.Timelines;

    public class DeleteTagActivityResult
    {
        public Timeline Timeline { get; set; }

        public int DeletedActivityId { get; set; }
    }
}
