namespace Shared.Storage.Tagging
{
    public enum TagMode
    {
        /// <summary>The new activity takes its time from the activities it overlaps: they are cut around it.</summary>
        Intelligent
    }
}
