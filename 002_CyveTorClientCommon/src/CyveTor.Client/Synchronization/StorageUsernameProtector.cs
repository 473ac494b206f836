using System;
using System.Text;

namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// Keeps credentials out of plain sight in the settings file.
    /// </summary>
    public static class StorageUsernameProtector
    {
        private const string Prefix = "protected:";

        public static string Protect(string value) => value == null ? null : Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

        public static string Unprotect(string value) => value != null && value.StartsWith(Prefix, StringComparison.Ordinal) ? Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(Prefix.Length))) : value;
    }
}
