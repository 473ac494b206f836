namespace Shared.Storage.Databases
{
    public interface ISqlDatabaseProvider
    {
        Sql.ISqlDatabase GetDatabase(SqlConnectionInfo connectionInfo);
    }
}
