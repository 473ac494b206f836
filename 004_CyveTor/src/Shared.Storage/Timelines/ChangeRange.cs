namespace Shared.Storage.Timelines
{
    public class ChangeRange
    {
        public ChangeRange(RandomSequence to)
        {
            To = to;
        }

        public RandomSequence To { get; }
    }
}
