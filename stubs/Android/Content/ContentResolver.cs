// Stand-in for Android.Content.ContentResolver: answers the call-log and contacts providers from the rows the host added.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>Rows of the call log (CallLog.Calls columns).</summary>
        public static List<Dictionary<string, object>> CallLogRows { get; } = new List<Dictionary<string, object>>();

        /// <summary>Rows of the contacts (ContactsContract.PhoneLookup columns).</summary>
        public static List<Dictionary<string, object>> ContactRows { get; } = new List<Dictionary<string, object>>();

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var text = uri.ToString();
            IEnumerable<Dictionary<string, object>> rows;
            if (text == CallLog.Calls.ContentUri.ToString())
            {
                lock (CallLogRows) rows = CallLogRows.ToArray();
            }
            else if (text.StartsWith(ContactsContract.PhoneLookup.ContentFilterUri + "/", StringComparison.Ordinal))
            {
                var number = Digits(uri.LastPathSegment);
                lock (ContactRows) rows = ContactRows.Where(r => Digits(r[ContactsContract.PhoneLookup.Number]?.ToString()) == number).ToArray();
            }
            else
            {
                return null;
            }

            return new ListCursor(Sort(rows, sortOrder).ToList(), projection);
        }

        static string Digits(string number) => new string((number ?? string.Empty).Where(char.IsDigit).ToArray());

        static IEnumerable<Dictionary<string, object>> Sort(IEnumerable<Dictionary<string, object>> rows, string sortOrder)
        {
            if (string.IsNullOrEmpty(sortOrder))
                return rows;
            var parts = sortOrder.Split(' ');
            Func<Dictionary<string, object>, object> key = r => r.TryGetValue(parts[0], out var v) ? v : null;
            return parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? rows.OrderByDescending(key) : rows.OrderBy(key);
        }

        class ListCursor : Java.Lang.Object, ICursor
        {
            readonly List<Dictionary<string, object>> rows;
            readonly string[] columns;
            int position = -1;

            public ListCursor(List<Dictionary<string, object>> rows, string[] columns)
            {
                this.rows = rows;
                this.columns = columns;
            }

            public int Count => rows.Count;

            public bool MoveToFirst() => Move(0);

            public bool MoveToNext() => Move(position + 1);

            bool Move(int to)
            {
                position = to;
                return position < rows.Count;
            }

            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

            object Value(int column) => rows[position].TryGetValue(columns[column], out var value) ? value : null;

            public string GetString(int column) => Value(column)?.ToString();

            public int GetInt(int column) => Convert.ToInt32(Value(column) ?? 0);

            public long GetLong(int column) => Convert.ToInt64(Value(column) ?? 0L);

            public void Close()
            {
            }
        }
    }
}
