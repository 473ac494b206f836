namespace Shared.Storage.DocumentDb
{
    public abstract class DocumentConfiguration
    {
        public string DocumentType { get; protected set; }

        /// <summary>Without a sequence a type holds one document: creating one replaces the other.</summary>
        public bool HasSequence { get; protected set; } = true;

        public static DocumentConfiguration<T> Create<T>() => new DocumentConfiguration<T>();
    }

    public class DocumentConfiguration<T> : DocumentConfiguration
    {
        internal DocumentConfiguration()
        {
            DocumentType = typeof(T).Name;
        }

        public DocumentConfiguration<T> SetDocumentType(string documentType)
        {
            DocumentType = documentType;
            return this;
        }

        public DocumentConfiguration<T> DisableSequence()
        {
            HasSequence = false;
            return this;
        }
    }
}
