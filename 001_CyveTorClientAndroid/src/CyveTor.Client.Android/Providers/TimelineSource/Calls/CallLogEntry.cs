using Android.Database;
using Android.Provider;
using System;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
    public class CallLogEntry
    {
        public string Number { get; private set; }

        public string NormalizedNumber {  get; private set; }

        public string ContactName { get; private set; }

        public int Duration { get; private set; }

        public CallType Type { get; private set; }
        
        public DateTime StartUtcTime { get; private set; }
        
        /// <summary>
        /// Expects a cursor positioned on a row that holds every column read below, as
        /// CallLogQuery's projection supplies. The Date column is read as Unix milliseconds.
        /// </summary>
        public static CallLogEntry CreateFromRowCursor(ICursor rowCursor)
        {
            var number = rowCursor.GetString(rowCursor.GetColumnIndex(CallLog.Calls.Number));
            // The contact lookup runs only when the cached name is null, because ?? reads
            // phoneContact.Value only then. If no contact is found, ContactName stays null.
            var phoneContact = new Lazy<PhoneContact>(() => PhoneContactLookup.FindByNumber(number));
            return new CallLogEntry
            {
                Number = number,
                NormalizedNumber = rowCursor.GetString(rowCursor.GetColumnIndex(CallLog.Calls.NormalizedNumber)),
                ContactName = rowCursor.GetString(rowCursor.GetColumnIndex(CallLog.Calls.CachedName)) ?? phoneContact.Value?.DisplayName,
                Duration = rowCursor.GetInt(rowCursor.GetColumnIndex(CallLog.Calls.Duration)),
                Type = (CallType)Enum.Parse(typeof(CallType), rowCursor.GetString(rowCursor.GetColumnIndex(CallLog.Calls.Type))),
                StartUtcTime = rowCursor.GetLong(rowCursor.GetColumnIndex(CallLog.Calls.Date)).FromUnixMilliseconds()
            };
        }
    }
}
