using Android.Database;

namespace CyveTor.Client.Android.Providers.TimelineSource.Calls
{
    public class PhoneContact
    {
        public long Id { get; set; }
        public string DisplayName { get; set; }
        public string Number { get; set; }

        /// <summary>
        /// Expects a cursor on a PhoneLookup row that includes the Id, number and display name
        /// columns.
        /// </summary>
        public static PhoneContact CreateFromRowCursor(ICursor rowCursor)
        {
            return new PhoneContact
            {
                Id = rowCursor.GetLong(rowCursor.GetColumnIndex(global::Android.Provider.ContactsContract.PhoneLookup.InterfaceConsts.Id)),
                Number = rowCursor.GetString(rowCursor.GetColumnIndex(global::Android.Provider.ContactsContract.PhoneLookup.Number)),
                DisplayName = rowCursor.GetString(rowCursor.GetColumnIndex(global::Android.Provider.ContactsContract.PhoneLookup.DisplayName)),
            };
        }
    }
}
