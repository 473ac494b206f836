namespace CyveTor.Client.TagCombinations
{
    public class TagCombination
    {
        public TagCombination(string[] tags)
        {
            Tags = tags;
        }

        public string[] Tags { get; }
    }
}
