namespace Shared.Storage.Tagging
{
    public class GroupColor
    {
        public string Color { get; set; }
    }
}
