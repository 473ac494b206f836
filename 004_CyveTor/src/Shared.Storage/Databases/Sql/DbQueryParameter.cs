namespace Shared.Storage.Databases.Sql
{
    using System;
    using System.Globalization;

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
}
