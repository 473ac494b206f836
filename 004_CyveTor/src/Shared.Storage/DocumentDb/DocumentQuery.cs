namespace Shared.Storage.DocumentDb
{
    public class DocumentQuery
    {
        private DocumentQuery()
        {
        }

        /// <summary>All the documents of the type.</summary>
        public static DocumentQuery All { get; } = new DocumentQuery();
    }
}
