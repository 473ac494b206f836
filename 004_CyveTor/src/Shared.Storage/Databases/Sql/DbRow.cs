namespace Shared.Storage.Databases.Sql
{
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
}
