// Stand-in for Android.Provider: the call log and contacts contracts.
namespace Android.Provider
{
    public enum CallType
    {
        Incoming = 1,
        Outgoing = 2,
        Missed = 3,
        Voicemail = 4,
        Rejected = 5,
        Blocked = 6
    }

    public static class CallLog
    {
        public static class Calls
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://call_log/calls");
            public const string Number = "number";
            public const string NormalizedNumber = "normalized_number";
            public const string CachedName = "name";
            public const string Duration = "duration";
            public const string Type = "type";
            public const string Date = "date";
        }
    }

    public static class ContactsContract
    {
        public static class PhoneLookup
        {
            public static readonly Android.Net.Uri ContentFilterUri = Android.Net.Uri.Parse("content://com.android.contacts/phone_lookup");
            public const string DisplayName = "display_name";
            public const string Number = "number";

            public static class InterfaceConsts
            {
                public const string Id = "_id";
            }
        }
    }
}
