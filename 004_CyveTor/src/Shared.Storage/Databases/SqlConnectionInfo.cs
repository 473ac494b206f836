namespace Shared.Storage.Databases
{
    /// <summary>
    /// Where a database is: its file and the connection string to it.
    /// </summary>
    public class SqlConnectionInfo
    {
        public SqlConnectionInfo(string connectionString, string filePath)
        {
            ConnectionString = connectionString;
            FilePath = filePath;
        }

        public string ConnectionString { get; }

        public string FilePath { get; }
    }
}
