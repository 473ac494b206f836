namespace Shared.Storage.Sqlite
{
    using Microsoft.Data.Sqlite;

    public class SqliteConnectionStringFactory : ISqliteConnectionStringFactory
    {
        public string CreateConnectionString(string filePath) => new SqliteConnectionStringBuilder { DataSource = filePath, Mode = SqliteOpenMode.ReadWriteCreate }.ToString();
    }
}
