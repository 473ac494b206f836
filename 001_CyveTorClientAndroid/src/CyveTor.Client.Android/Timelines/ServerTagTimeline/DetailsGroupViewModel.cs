/*
 * Plain mutable holder for one group's details; DisplayName is declared non-nullable but starts as
 * null until a caller assigns it.
 */
namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class DetailsGroupViewModel
    {
        public string? Key { get; set; }

        public int GroupId { get; set; }

        public string DisplayName { get; set; } = default!;

        public bool IsBillable { get; set; }

        public string? Color { get; set; }

        public byte ReportGroupType { get; set; }
    }
}
