/*
 * An exception whose message is text meant for display, optionally keeping the original exception
 * as its inner exception.
 */
using System;

namespace CyveTor.Client.Android.Helpers
{
    public class UserFriendlyException : Exception
    {
        public UserFriendlyException(string userFriendlyMessage) : base(userFriendlyMessage)
        {
        }

        public UserFriendlyException(string userFriendlyMessage, Exception innerException) : base(userFriendlyMessage, innerException)
        {
        }
    }
}
