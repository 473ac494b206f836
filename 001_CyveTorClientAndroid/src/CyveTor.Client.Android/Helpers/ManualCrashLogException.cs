/*
 * A plain carrier, not itself an exception, holding an exception reported manually as a crash,
 * read back through the Exception property.
 */
using System;

namespace CyveTor.Client.Android.Helpers
{
    public class ManualCrashLogException
    {
        readonly Exception _Exception;

        public Exception Exception
        {
            get { return _Exception; }
        }

        public ManualCrashLogException(Exception exception)
        {
            _Exception = exception;
        }
    }
}
