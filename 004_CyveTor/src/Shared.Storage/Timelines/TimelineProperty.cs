namespace Shared.Storage.Timelines
{
    public class TimelineProperty
    {
        public TimelineProperty(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
