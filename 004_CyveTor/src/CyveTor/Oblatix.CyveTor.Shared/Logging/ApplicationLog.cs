namespace Oblatix.CyveTor.Shared.Logging
{
    using System;

    using Android.Util;

    using Newtonsoft.Json;

    /// <summary>
    /// The application log, written to the Android log.
    /// </summary>
    public static class ApplicationLog
    {
        private const string Tag = "CyveTor";

        public static void WriteDebug(string message, params object[] args) => Log.Debug(Tag, Format(message, args));

        public static void WriteNamedDebug(string name, string message) => Log.Debug(Tag, name + ": " + message);

        public static void WriteInfo(string message, params object[] args) => Log.Info(Tag, Format(message, args));

        /// <summary>
        /// Writes a log entry object (such as the service lifecycle entries) as its type and values.
        /// </summary>
        public static void WriteInfo(object logEntry) => Log.Info(Tag, logEntry.GetType().Name + " " + JsonConvert.SerializeObject(logEntry));

        public static void WriteError(Exception exception) => Log.Error(Tag, exception?.ToString());

        public static void WriteError(string message) => Log.Error(Tag, message);

        public static void WriteError(object error) => Log.Error(Tag, error?.ToString());

        public static void WriteShutdownInfo() => Log.Info(Tag, "Application is shutting down.");

        private static string Format(string message, object[] args) => args == null || args.Length == 0 ? message : string.Format(message, args);
    }
}
