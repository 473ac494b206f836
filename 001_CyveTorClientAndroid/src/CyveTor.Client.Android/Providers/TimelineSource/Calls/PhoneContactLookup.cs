using System;
using Android.App;
using CyveTor.Client.Android.Providers.TimelineSource.Calls;
using Android.Provider;
using Android.Content;
using Android.Database;
using Oblatix.CyveTor.Shared.Logging;

class PhoneContactLookup
{
    private static readonly string[] PROJECTION = new[]
    {
        ContactsContract.PhoneLookup.InterfaceConsts.Id,
        ContactsContract.PhoneLookup.DisplayName,
        ContactsContract.PhoneLookup.Number
    };

    public static PhoneContact FindByNumber(string number)
    {   
        var uri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, number);

        ICursor cursor = null;
        try
        {   
            cursor = Application.Context.ApplicationContext.ContentResolver.Query(uri, PROJECTION, null, null, null);
        }
        catch (Exception ex)
        {   
            ApplicationLog.WriteError(ex);
            System.Console.WriteLine(ex.Message);
            return null;
        }
        
        if (cursor == null)
        {
            ApplicationLog.WriteInfo("No phone number found for ");
            System.Console.WriteLine("No phone number found for ");
            return null;
        }

        try
        {
            if (cursor.Count == 0)
            {
                System.Console.WriteLine("No phone number found");
                return null;
            }

            return cursor.MoveToFirst() ? PhoneContact.CreateFromRowCursor(cursor) : null;
        }
        finally
        {
            cursor.Close();
        }
    }
}
