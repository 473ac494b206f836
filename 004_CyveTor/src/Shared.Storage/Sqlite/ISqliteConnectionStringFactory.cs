namespace Shared.Storage.Sqlite
{
    public interface ISqliteConnectionStringFactory
    {
        string CreateConnectionString(string filePath);
    }
}
