namespace Shared.Storage.Databases.Sql
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface ISqlDatabase
    {
        Task<ISqlConnection> OpenConnectionAsync(CancellationToken cancellationToken);
    }
}
