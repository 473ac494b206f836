namespace CyveTor.Client.ServerCommunication.V3.Resources
{
    using global::Shared.Storage.Timelines.ChangeLogs.Schema;

    public class V3SchemaResource
    {
        public string Name { get; set; }

        public SchemaType CreateSchemaType() => ChangeLogSchemas.FromName(Name).Type;
    }
}
