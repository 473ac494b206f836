namespace Shared.Storage.Databases
{
    using System;

    /// <summary>
    /// Marks a database service provider: the provider (such as "SQLite") and the database it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DatabaseServiceProviderAttribute : Attribute
    {
        public DatabaseServiceProviderAttribute(string providerName, string databaseName)
        {
            ProviderName = providerName;
            DatabaseName = databaseName;
        }

        public string ProviderName { get; }

        public string DatabaseName { get; }
    }
}
