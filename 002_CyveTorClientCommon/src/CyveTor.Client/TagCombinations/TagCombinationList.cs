using System.Collections.Generic;
using System.Linq;

namespace CyveTor.Client.TagCombinations
{
    /// <summary>
    /// Tag combinations the user picks from; when it has any, the tags used are to start like one of them.
    /// </summary>
    public class TagCombinationList
    {
        public TagCombinationList(string name, IEnumerable<TagCombination> tagCombinations)
        {
            Name = name;
            TagCombinations = tagCombinations.ToList();
        }

        public string Name { get; }

        public List<TagCombination> TagCombinations { get; }
    }
}
