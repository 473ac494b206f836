namespace CyveTor.Client.ServerCommunication
{
    public static class LinkRel
    {
        public const string TimelineSelf = "self";
    }
}
