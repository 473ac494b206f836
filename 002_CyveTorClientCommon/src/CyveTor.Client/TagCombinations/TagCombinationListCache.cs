namespace CyveTor.Client.TagCombinations
{
    /// <summary>
    /// The tag combination lists of the user, as the server last gave them.
    /// </summary>
    public class TagCombinationListCache
    {
        public TagCombinationList[] TagCombinationLists { get; set; } = new TagCombinationList[0];
    }
}
