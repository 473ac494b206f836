namespace Shared.Storage.Databases.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ISqlDatabase
    {
        Task<ISqlConnection> OpenConnectionAsync(CancellationToken cancellationToken);
    }

    public interface ISqlConnection : IDisposable
    {
        Task ExecuteNonQueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken);

        /// <summary>
        /// The rows the query returns, read as they are enumerated.
        /// </summary>
        IEnumerable<DbRow> EnumerateValues(string sql, params DbQueryParameter[] parameters);
    }

    /// <summary>
    /// A named query parameter; "name" binds to @name. Times are stored as sortable UTC text.
    /// </summary>
    public class DbQueryParameter
    {
        private DbQueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public static DbQueryParameter Create(string name, object value)
        {
            switch (value)
            {
                case DateTime time:
                    return new DbQueryParameter(name, ToText(time));
                case null:
                    return new DbQueryParameter(name, DBNull.Value);
                default:
                    return new DbQueryParameter(name, value);
            }
        }

        public static string ToText(DateTime time)
        {
            return (time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One row of a query result.
    /// </summary>
    public class DbRow
    {
        private readonly object[] _values;

        public DbRow(object[] values)
        {
            _values = values;
        }

        public DbValue this[int index] => new DbValue(_values[index]);
    }

    public struct DbValue
    {
        private readonly object _value;

        public DbValue(object value)
        {
            _value = value is DBNull ? null : value;
        }

        public string AsString() => _value == null ? null : Convert.ToString(_value, CultureInfo.InvariantCulture);

        public long AsLong() => Convert.ToInt64(_value, CultureInfo.InvariantCulture);

        public long? AsNullableLong() => _value == null ? (long?)null : AsLong();
    }
}
