namespace CyveTor.Client.Synchronization
{
    public enum ApproveServerTagsType
    {
        Always
    }
}
