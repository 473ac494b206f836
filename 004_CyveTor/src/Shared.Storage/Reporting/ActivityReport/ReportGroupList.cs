namespace Shared.Storage.Reporting
{
    public class ReportGroupList
    {
        public int GroupListId { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int[] GroupIds { get; set; }
        public byte ReportGroupType { get; set; }
    }
}
