namespace Shared.Storage.Databases.Sql
{
    using System;
    using System.Globalization;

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
