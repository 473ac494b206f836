namespace CyveTor.Client.ServerCommunication.V2.Resources
{
    public class TagCombinationListResource
    {
        public string Name { get; set; }
        public string[][] TagCombinations { get; set; }
    }
}
