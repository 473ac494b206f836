// Stand-in for the Java interop types of Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Text, Android.Runtime).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public static Class FromType(Type type) => new Class(type);
    }

    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new Boolean(true);
        public static readonly Boolean False = new Boolean(false);

        Boolean(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public static class JavaSystem
    {
        public static string GetProperty(string name)
        {
            return name == "os.arch" ? System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant() : null;
        }
    }

    public class SecurityException : System.Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = path;
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public long Time { get; }
    }
}

namespace Java.Text
{
    public class DateFormat : Java.Lang.Object
    {
        readonly string pattern;

        public DateFormat(string pattern)
        {
            this.pattern = pattern;
        }

        public string Format(Java.Util.Date date)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(date.Time).ToLocalTime().ToString(pattern);
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef,
        TransferGlobalRef
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void RemoveHandlers() => UnhandledExceptionRaiser = null;

        /// <summary>What Android does with an exception that reaches the Java side: it offers it to the handlers.</summary>
        public static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}
