namespace Shared.Storage.Databases.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ISqlConnection : IDisposable
    {
        Task ExecuteNonQueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        /// <summary>
        /// The rows the query returns, read as they are enumerated.
        /// </summary>
        IEnumerable<DbRow> EnumerateValues(string sql, params DbQueryParameter[] parameters);
    }
}
