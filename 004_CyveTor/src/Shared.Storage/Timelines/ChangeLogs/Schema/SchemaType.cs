namespace Shared.Storage.Timelines.ChangeLogs.Schema
{
    public class SchemaType
    {
        public SchemaType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
